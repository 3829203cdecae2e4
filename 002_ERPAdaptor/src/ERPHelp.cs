/*
 * Opens the add-in's compiled HTML help in a docked pane on the right quarter of the primary
 * screen, and moves a maximized main window into the left three quarters beside it. The
 * constructor builds the help file paths. GetMyWinType turns those paths and the screen size into
 * a window type, which ShowMyHelp registers before it opens a topic. A monitor on the returned
 * help window then calls the close handler, which maximizes the main window again when the shared
 * flag says it was maximized.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows.Forms;
using ERPAdaptor.Diagnostics;
using System.Reflection;
using Act.Shared.Windows.Forms;
using Act.Shared.Win32;

namespace ERPAdaptor{
    public class ERPHelp{
        #region CLASS VARIABLES
        // Help Map IDs
        public const UInt32 DefaultMapID = 1000; //Defaults to start page if the map ID does not exist
        public const UInt32 StartPageMapID = 1000;
        public const UInt32 CreateLinkMapID = 1001;
        public const UInt32 ContactSummaryMapID = 1002;
        public const UInt32 UpdateMapID = 1003;         // Data Mapping
        public const UInt32 UpdateSummaryMapID = 1004;
        public const UInt32 ImportMapID = 1005;
        public const UInt32 DriverSetupMapID = 1006;
        public const UInt32 DataMappingMapID = 1007;    // Field Mapping
        public const UInt32 LinkConfirmMapID = 1008;
        public const UInt32 SelectCriteriaMapID = 1009;
        public const UInt32 EditLinkMapID = 1016;
        public const UInt32 SelectContactMapID = 1020;

        //added to V3 for scheduling
        public const UInt32 ManageScheduling    = 1021;
        public const UInt32 SchedulingOptions   = 1022;
        public const UInt32 ReminderOptions     = 1023;
        public const UInt32 Reminder            = 1024;
        public const UInt32 ScheduleFor         = 1025;

        private string TOCFile;
        private string IndexFile;
        private string HelpFile;
        private string HelpFilePath;
        /// <summary>
        /// Top-level window the help was opened for; ShowMyHelp sets it, GetMyWinType checks and
        /// moves it, and the close handler maximizes it again.
        /// </summary>
        private IntPtr actFormHandle;
        private IntPtr parentHandle;
        /// <summary>
        /// Records that the main window was maximized when help opened; NativeWindowMonitor_Close
        /// reads it to decide whether to restore that state.
        /// </summary>
        private bool appMaximized;
        NativeWindowMonitor handler;
        /// <summary>
        /// Return value of the last HtmlHelp call; after the topic call it is the value handed to
        /// the monitor as a window handle.
        /// </summary>
        int res;
        private ERPAdaptor framework;
        ResourceManager rm;

        #endregion


        /// <summary>
        /// Builds all three help paths from the host's install path, so a path of C:\X gives
        /// C:\X\Plugins\Account.chm; the resource manager supplies the caption that ShowMyHelp
        /// searches for and GetMyWinType assigns.
        /// </summary>
        public ERPHelp(ERPAdaptor fw) {
            framework = fw;
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine(fw);
            // Sets up the location and file names for the various help files
            HelpFilePath = fw.ActPath;
            rm = new ResourceManager("ERPAdaptor.ERPStrings", Assembly.GetExecutingAssembly());

            TOCFile = HelpFilePath + "\\Plugins\\Account.hhc";
            IndexFile = HelpFilePath + "\\Plugins\\Account.hhk";
            HelpFile = HelpFilePath + "\\Plugins\\Account.chm";
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine("Table of Contents file: " + TOCFile, "Index File: " + IndexFile, "Help File: " + HelpFile);
        }

        /// <summary>
        /// This method is responsible for displaying the AEC help file opening to a specific MapID
        /// </summary>
        public void ShowAccountingHelp(UInt32 mapId) {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine(mapId);
            // Passes the host application as a control so the overload below can climb to its
            // top-level form.
            ShowMyHelp((Control)this.framework.ActApp, this.HelpFile, mapId);
        }

        /// <summary>
        /// This method is displays the HTML Help - Table Of Contents file
        /// </summary>
        public void ShowAccountingHelpTOC() {
            if (ERPAdaptor.OPCOTrace) ((TraceListener)ERPAdaptor.ALFTrace).WriteLine(String.Format("Show Accounting Link Help; File: {0}", this.HelpFile));
            // Opens the file with the standard Windows Forms viewer, without the docked window
            // type or the maximize handling used by ShowAccountingHelp.
            Help.ShowHelp((Control)this.framework.ActApp, this.HelpFile);
        }

        /// <summary>
        /// This method is simply a wrapper function that is responsible for opening an HTML Help file to a specific Map ID
        /// </summary>
        /// <param name="parent">This is the parent control that is responsible for launching the help file</param>
        /// <param name="url">The full path to the chm help file</param>
        /// <param name="mapID">The MAP ID used for context sensitive help</param>
        public void ShowMyHelp(Control parent, string url, UInt32 mapID) {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine(parent, url, mapID);
            // Uses the top-level form rather than the given control, so the window checked for the
            // maximized state and later maximized again is the main window.
            Control topLevel = parent.TopLevelControl;
            ShowMyHelp(topLevel.Handle, url, mapID);
        }

        /// <summary>
        /// This method is responsible for responding to the events when the help file is displayed.
        /// It is a wrapper function that gets the handle to the parent control
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="url"></param>
        /// <param name="mapID"></param>
        public void ShowMyHelp(IntPtr hWnd, string url, UInt32 mapID) {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine(hWnd, url, mapID);
            // Must be stored before GetMyWinType runs, because that method checks and repositions
            // this window.
            actFormHandle = hWnd;
            // The HtmlHelp calls below use this parent handle as the caller.
            parentHandle = User32.GetParent(hWnd);
            Windows cWin = new Windows(false, false);
            bool helpWnd = false;
            string helpWndCaption = rm.GetString("HelpWindowCaption");
            // Scans the open windows for one whose text equals the help caption, which means a
            // help window from an earlier call is still showing.
            foreach(Window win in cWin) {
                if(win.ToString() == helpWndCaption) {
                    helpWnd = true;
                    break;
                }
            }
            // The maximized state is only recorded here when no help window is open yet.
            if (!helpWnd && User32.IsZoomed(actFormHandle)) {
				appMaximized = true;
            }
            ACTHelpInterop.HH_WINTYPE wTemp = GetMyWinType();
            string localHandle = wTemp.pszType;

            // Registers the window type first, because the topic call names it after the '>'
            // separator and only then gets the docked layout.
            res = ACTHelpInterop.HtmlHelp_SetWinType((Int32)parentHandle, url, ref wTemp);
            res = ACTHelpInterop.HtmlHelp_HelpContext((Int32)parentHandle, url + ">" + localHandle, mapID);
            // A zero result means the topic did not open, so for example ID 1021 is retried with
            // 1000, the start page; the check against DefaultMapID stops a second identical call
            // when the start page itself failed.
            if(res == 0 && mapID != DefaultMapID) {
                res = ACTHelpInterop.HtmlHelp_HelpContext((Int32)parentHandle, url + ">" + localHandle, DefaultMapID);
            }

            // Subclass the native window to provide event handling for the close event.
            // The purpose of this event handler is to handle the case where the user tries
            // to exit ACT while the help window is open.
            handler = new NativeWindowMonitor();
            // Wraps the value from the topic call as a native window so that its close can be
            // observed.
            handler.AssignHandle((IntPtr)res);
            handler.Close += new System.EventHandler(NativeWindowMonitor_Close);
        }

        /// <summary>
        /// Runs when the monitored help window closes; only when the main window had been maximized
        /// does it maximize it again and detach the monitor.
        /// </summary>
        public void NativeWindowMonitor_Close(object sender, System.EventArgs e) {
            if (ERPAdaptor.OPCOTrace) ERPAdaptor.ALFTrace.WriteLine(sender, e);
            // Close the native window manipulation object.  The help application
            // has been closed

            if (appMaximized) {
                // Unsubclass the native window by releasing the handle which
                // stops the rwindow events from firing.  This is done just to
                // prevent the native events from firing when our code is intentionally
                // close the help window.
                User32.MaximizeWindow(actFormHandle);
                handler.ReleaseHandle();
                appMaximized = false;
            }
        }

        /// <summary>
        /// Returns an HH_WINTYPE structure that is used to determine the characteristics of the help window
        /// </summary>
        /// <returns></returns>
        private ACTHelpInterop.HH_WINTYPE GetMyWinType() {
            if (ERPAdaptor.OPCOTrace) ((TraceListener)ERPAdaptor.ALFTrace).WriteLine("");
            // Get the primary screen definition
            Screen scr = Screen.PrimaryScreen;

            // Load the struct with help window settings
            ACTHelpInterop.HH_WINTYPE wTemp = new ACTHelpInterop.HH_WINTYPE();

            // ShowMyHelp reads this name back from the returned struct to address the window type
            // in its topic call.
            wTemp.pszType = "ACTHelpWinType";

            wTemp.pszCaption = rm.GetString("HelpWindowCaption");

            // Set the size and position the help window
            int width = scr.WorkingArea.Width;
            int height = scr.WorkingArea.Height;

            // With a 1920-pixel working width the help pane spans x 1440 to 1920 at full working
            // height; because of integer division, a width of 1366 gives a left edge of 341 * 3 =
            // 1023.
            wTemp.rcWindowPos.left		= (width / 4) * 3;
            wTemp.rcWindowPos.right		= width;
            wTemp.rcWindowPos.top		= 0;
            wTemp.rcWindowPos.bottom	= height;

            // A zero handle skips the check, so the main window is only moved when a real handle
            // was stored.
            if (actFormHandle.ToInt32() != 0 && User32.IsZoomed(actFormHandle)) {
                appMaximized = true;
                User32.WINDOWPLACEMENT normal = new User32.WINDOWPLACEMENT();
                if (User32.GetWindowPlacement(actFormHandle, ref normal)) {

                    normal.showCmd = 1;// SW_SHOWNORMAL;
                    // This first call takes the window out of the maximized state before its
                    // normal bounds are changed.
                    User32.SetWindowPlacement(actFormHandle, ref normal);

                    // The second placement call sets the restored bounds to the left three
                    // quarters, 0 to 1440 on a 1920-pixel screen, so the main window sits beside
                    // the help pane.
                    normal.rcNormalPosition.left	= 0;
                    normal.rcNormalPosition.top		= 0;
                    normal.rcNormalPosition.right	= (width / 4) * 3;
                    normal.rcNormalPosition.bottom	= height;

                    User32.SetWindowPlacement(actFormHandle, ref normal);
                }
            }

            wTemp.fsToolBarFlags = 8270u;

            wTemp.fsWinProperties = 133024u;

            // Set the help file that we want to explore files.
            // and store our custom tabs
            wTemp.pszToc = TOCFile;
            wTemp.pszIndex = IndexFile;
            wTemp.pszHome = HelpFile;

            // Setup the navigation pane
            wTemp.fNotExpanded = true;
            // With a 1920-pixel width this gives 640 / 2 + 20 = 340 pixels for the navigation
            // pane.
            wTemp.iNavWidth = (width / 3) / 2 + 20;

            // Which values are valid
            wTemp.fsValidMembers = 818u;

            wTemp.idNotify = 56789;

            if (ERPAdaptor.OPCOTrace) {
                String sTemp = String.Format("Return value from GetMyWinType {0}", wTemp);
                ((TraceListener)ERPAdaptor.ALFTrace).WriteLine(sTemp);
            }

            return wTemp;
        }
    }
}
