/*
 * Declares the user32 functions, the window-class structure and the show-window command values
 * used here. WNDCLASSEX lists its fields in the order of the native structure, and C# structs use
 * sequential layout by default, so it can be passed by reference to RegisterClassEx. With
 * SetLastError on RegisterClassEx, CreateWindowEx and DestroyWindow, their Win32 error code can be
 * read through Marshal.GetLastWin32Error. RegisterClassEx returns a class atom, which is zero on
 * failure.
 */
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.RocketApp.Native
{
    internal enum SW : uint
    {
        HIDE = 0,
        SHOWNORMAL = 1,
        SHOWMINIMIZED = 2,
        SHOWMAXIMIZED = 3,
        /// <summary>
        /// MAXIMIZE has the same value, 3, as SHOWMAXIMIZED, just as the Win32 SW_ constants do.
        /// </summary>
        MAXIMIZE = 3,
        SHOWNORMALNOACTIVATE = 4,
        SHOW = 5,
        MINIMIZE = 6,
        SHOWMINNOACTIVATE = 7,
        SHOWNOACTIVATE = 8,
        RESTORE = 9,
        SHOWDEFAULT = 10,
        FORCEMINIMIZED = 11,
    }

    internal struct WNDCLASSEX
    {
        public uint cbSize;
        public uint style;
        /// <summary>
        /// Holds the native function pointer of the window procedure; its delegate must stay alive
        /// for as long as the class is in use.
        /// </summary>
        public nint lpfnWndProc;
        public int cbClsExtra;
        public int cbWndExtra;
        public nint hInstance;
        public nint hIcon;
        public nint hCursor;
        public nint hbrBackground;
        public string lpszMenuName;
        public string lpszClassName;
        public nint hIconSm;
    }


    internal static class NativeMethods
    {
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        internal static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        internal static extern bool ShowWindow(IntPtr hWnd, SW nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        internal static extern IntPtr CreateWindowEx(
            int dwExStyle,
            string lpClassName,
            string lpWindowName,
            int dwStyle,
            int x,
            int y,
            int nWidth,
            int nHeight,
            IntPtr hWndParent,
            IntPtr hMenu,
            IntPtr hInstance,
            IntPtr lpParam);


        [DllImport("user32.dll", SetLastError = true)]
        internal static extern bool DestroyWindow(IntPtr hWnd);


        [DllImport("user32.dll")]
        internal static extern IntPtr DefWindowProc(
            IntPtr hWnd,
            uint msg,
            IntPtr wParam,
            IntPtr lParam);


        [DllImport("user32.dll", SetLastError = true)]
        internal static extern ushort RegisterClassEx([In] ref WNDCLASSEX lpwcx);
    }

}
