/*
 * The HTML Help calls ERPHelp makes: registering a window type and opening a topic by map ID, both
 * through HtmlHelp in hhctrl.ocx. Each returns the help window handle, zero when nothing opened.
 * Where hhctrl.ocx is missing the call throws DllNotFoundException to ERPHelp's caller.
 */
using System;
using System.Runtime.InteropServices;

namespace ERPAdaptor
{
    public class ACTHelpInterop
    {
        /// <summary>
        /// HH_SET_WIN_TYPE and HH_HELP_CONTEXT are the uCommand values for the two calls below.
        /// Each one sets what the last argument (dwData) carries: a window-type struct for the
        /// first, a map ID for the second.
        /// </summary>
        private const uint HH_SET_WIN_TYPE = 0x0004;
        private const uint HH_HELP_CONTEXT = 0x000F;
        /// <summary>
        /// The htmlhelp.h limit on tabs. tabOrder is sized HH_MAX_TABS + 1, so 20 bytes are held
        /// inline in HH_WINTYPE.
        /// </summary>
        private const int HH_MAX_TABS = 19;

        /// <summary>
        /// Sequential layout keeps the four ints in declared order, so the struct matches the Win32
        /// RECT both alone and inside HH_WINTYPE.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// The window type of htmlhelp.h, field for field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct HH_WINTYPE
        {
            public int cbStruct;
            /// <summary>
            /// A bool field in a struct marshals by default as a 4-byte Win32 BOOL, which is the
            /// width the native field has.
            /// </summary>
            public bool fUniCodeStrings;
            /// <summary>
            /// With CharSet.Auto, every string field marshals as a pointer to a wide string on
            /// Unicode systems. fUniCodeStrings must say the same.
            /// </summary>
            public string pszType;
            public uint fsValidMembers;
            public uint fsWinProperties;
            public string pszCaption;
            public uint dwStyles;
            public uint dwExStyles;
            public RECT rcWindowPos;
            public int nShowState;
            public IntPtr hwndHelp;
            public IntPtr hwndCaller;
            public IntPtr paInfoTypes;
            public IntPtr hwndToolBar;
            public IntPtr hwndNavigation;
            public IntPtr hwndHTML;
            public int iNavWidth;
            public RECT rcHTML;
            public string pszToc;
            public string pszIndex;
            public string pszFile;
            public string pszHome;
            public uint fsToolBarFlags;
            public bool fNotExpanded;
            public int curNavType;
            public int tabpos;
            public int idNotify;
            /// <summary>
            /// ByValArray embeds the 20 bytes in the struct itself rather than as a pointer, so
            /// Marshal.SizeOf counts them.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = HH_MAX_TABS + 1)]
            public byte[] tabOrder;
            public int cHistory;
            public string pszJump1;
            public string pszJump2;
            public string pszUrlJump1;
            public string pszUrlJump2;
            public RECT rcMinSize;
            public int cbInfoTypes;
            public string pszCustomTabs;
        }

        /// <summary>
        /// Both overloads bind to the same export. This one passes the struct's address as dwData,
        /// and the uint overload passes the value itself.
        /// </summary>
        [DllImport("hhctrl.ocx", CharSet = CharSet.Auto, EntryPoint = "HtmlHelp")]
        private static extern int HtmlHelp(int hwndCaller, string pszFile, uint uCommand, ref HH_WINTYPE dwData);

        [DllImport("hhctrl.ocx", CharSet = CharSet.Auto, EntryPoint = "HtmlHelp")]
        private static extern int HtmlHelp(int hwndCaller, string pszFile, uint uCommand, uint dwData);

        public static int HtmlHelp_SetWinType(int hwndCaller, string pszFile, ref HH_WINTYPE winType)
        {
            // cbStruct must hold the unmanaged size before the call. Marshal.SizeOf gives that
            // size, including the inline tab array.
            winType.cbStruct = Marshal.SizeOf(typeof(HH_WINTYPE));
            // Tells the help control whether the string pointers are wide. SystemDefaultCharSize
            // is 2 exactly when CharSet.Auto chose Unicode, so the two stay in agreement.
            winType.fUniCodeStrings = Marshal.SystemDefaultCharSize == 2;
            return HtmlHelp(hwndCaller, pszFile, HH_SET_WIN_TYPE, ref winType);
        }

        public static int HtmlHelp_HelpContext(int hwndCaller, string pszFile, uint mapID)
        {
            // The map ID goes by value as dwData, and the topic is looked up in the map of
            // pszFile.
            return HtmlHelp(hwndCaller, pszFile, HH_HELP_CONTEXT, mapID);
        }
    }
}
