/*
 * Stand-in for the CRM host's Win32 helpers: user32 window calls, the list of top-level windows and a
 * monitor that reports when a native window is destroyed. These are Windows calls: elsewhere they fail
 * as user32 is absent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Act.Shared.Win32
{
    public static class User32
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left, top, right, bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x, y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            public int length, flags, showCmd;
            public POINT ptMinPosition, ptMaxPosition;
            public RECT rcNormalPosition;
        }

        private const int SW_MAXIMIZE = 3;

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsZoomed(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int command);

        [DllImport("user32.dll", EntryPoint = "GetWindowPlacement")]
        private static extern bool NativeGetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT placement);

        [DllImport("user32.dll", EntryPoint = "SetWindowPlacement")]
        private static extern bool NativeSetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT placement);

        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr parameter);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc callback, IntPtr parameter);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        public static void MaximizeWindow(IntPtr hWnd)
        {
            ShowWindow(hWnd, SW_MAXIMIZE);
        }

        public static bool GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT placement)
        {
            placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            return NativeGetWindowPlacement(hWnd, ref placement);
        }

        public static bool SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT placement)
        {
            placement.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            return NativeSetWindowPlacement(hWnd, ref placement);
        }

        internal static List<Window> TopLevelWindows(bool includeInvisible, bool includeUntitled)
        {
            List<Window> windows = new List<Window>();
            EnumWindows((hWnd, parameter) =>
            {
                StringBuilder text = new StringBuilder(256);
                GetWindowText(hWnd, text, text.Capacity);
                if ((includeInvisible || IsWindowVisible(hWnd)) && (includeUntitled || text.Length > 0))
                    windows.Add(new Window(hWnd, text.ToString()));
                return true;
            }, IntPtr.Zero);
            return windows;
        }
    }

    /// <summary>A top-level window; its text is its caption.</summary>
    public class Window
    {
        private readonly string caption;

        internal Window(IntPtr handle, string caption)
        {
            Handle = handle;
            this.caption = caption;
        }

        public IntPtr Handle { get; private set; }

        public override string ToString()
        {
            return caption;
        }
    }

    /// <summary>The desktop's top-level windows, read when created.</summary>
    public class Windows : IEnumerable
    {
        private readonly List<Window> windows;

        public Windows(bool includeInvisible, bool includeUntitled)
        {
            windows = User32.TopLevelWindows(includeInvisible, includeUntitled);
        }

        public IEnumerator GetEnumerator()
        {
            return windows.GetEnumerator();
        }
    }

    /// <summary>Watches a native window and raises Close when it is destroyed.</summary>
    public class NativeWindowMonitor : NativeWindow
    {
        private const int WM_DESTROY = 0x0002;

        public event EventHandler Close;

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_DESTROY && Close != null)
                Close(this, EventArgs.Empty);
            base.WndProc(ref m);
        }
    }
}
