// Replacement of the maker's tools library, written from this project's calls (SYBETRO.PW).
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace SYBETRO.Tools
{
    /// <summary>The foreground window through user32.dll; where that library is missing the calls throw.</summary>
    public static class User32Dll
    {
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int maxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        /// <summary>The title of the foreground window, or null when there is none.</summary>
        public static string GetForegroundWindowTitle()
        {
            IntPtr handle = GetForegroundWindow();
            if (handle == IntPtr.Zero) return null;
            var sb = new StringBuilder(GetWindowTextLength(handle) + 1);
            GetWindowText(handle, sb, sb.Capacity);
            return sb.ToString();
        }

        /// <summary>The foreground window as an owner for forms, or null when there is none.</summary>
        public static IWin32Window GetForegroundWindowAsIwin32()
        {
            IntPtr handle = GetForegroundWindow();
            return handle == IntPtr.Zero ? null : new WindowHandle(handle);
        }

        private sealed class WindowHandle : IWin32Window
        {
            public WindowHandle(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; }
        }
    }
}
