using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.RocketUI.Native
{
    internal static class NativeMethods
    {
        /// <summary>
        /// System-menu command ID of Close; greying it with EnableMenuItem also greys the caption's
        /// close button.
        /// </summary>
        public const uint SC_CLOSE = 0xF060;

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromWindow(IntPtr hwnd, MONITOR_DEFAULT dwFlags);

        /// <summary>
        /// cbSize must hold the size of MONITORINFO before the call, or the call fails.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        /// <summary>
        /// Returns an HRESULT; dpiX and dpiY hold values only when it is 0.
        /// </summary>
        [DllImport("shcore.dll")]
        public static extern int GetDpiForMonitor(IntPtr hmonitor, MONITOR_DPI_TYPE dpiType, out int dpiX, out int dpiY);

        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bRevert);

        [DllImport("user32.dll")]
        public static extern int EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);
    }

    internal enum MONITOR_DEFAULT : uint
    {
        NULL = 0,
        PRIMARY = 1,
        NEAREST = 2,
    }

    internal enum MONITOR_DPI_TYPE
    {
        EFFECTIVE_DPI = 0,
        ANGULAR_DPI = 1,
        RAW_DPI = 2,
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct MONITORINFO
    {
        public int cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public uint dwFlags;
    }
}
