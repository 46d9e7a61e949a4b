using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MainApp.Library.Native
{
    internal static class NativeMethods
    {
        [DllImport("shell32.dll")]
        internal static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, CSIDL nFolder, out IntPtr ppidl);

        /// <summary>
        /// Returns 0 on failure; otherwise the id to pass to SHChangeNotifyUnregister.
        /// </summary>
        [DllImport("shell32.dll")]
        internal static extern uint SHChangeNotifyRegister(IntPtr hwnd, SHCNRF fSources, SHCNE fEvents, uint wMsg, int cEntries, [In] SHChangeNotifyEntry[] pshcne);

        /// <summary>
        /// The managed name differs from the export, and EntryPoint binds it to
        /// SHChangeNotifyDeregister.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "SHChangeNotifyDeregister")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SHChangeNotifyUnregister(uint ulID);

        [DllImport("shell32.dll")]
        internal static extern IntPtr SHChangeNotification_Lock(IntPtr hChange, int dwProcId, out IntPtr pppidl, out SHCNE plEvent);

        [DllImport("shell32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SHChangeNotification_Unlock(IntPtr hLock);

        /// <summary>
        /// cchPath is the buffer size in characters and must not exceed pszPath.Capacity.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool SHGetPathFromIDListEx(IntPtr pidl, StringBuilder pszPath, int cchPath, int uOpts);

        /// <summary>
        /// Default options (GPFIDL_DEFAULT); the result is also handed back in success.
        /// </summary>
        internal static bool SHGetPathFromIDListEx(IntPtr pidl, StringBuilder pszPath, int cchPath, out bool success)
        {
            success = SHGetPathFromIDListEx(pidl, pszPath, cchPath, 0);
            return success;
        }

        /// <summary>
        /// Return false to stop the enumeration early.
        /// </summary>
        internal delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        /// <summary>
        /// Returns the thread id; the process id comes back through lpdwProcessId.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        /// <summary>
        /// Queues the message and returns without waiting for it to be handled.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
    }

    internal enum CSIDL
    {
        CSIDL_DRIVES = 0x0011,
    }

    [Flags]
    internal enum SHCNRF
    {
        ShellLevel = 0x0002,
        NewDelivery = 0x8000,
    }

    [Flags]
    internal enum SHCNE
    {
        MEDIAINSERTED = 0x00000020,
        RENAMEFOLDER = 0x00020000,
        /// <summary>
        /// Every event bit except the sign bit, which keeps the value a positive int.
        /// </summary>
        ALLEVENTS = 0x7FFFFFFF,
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct SHChangeNotifyEntry
    {
        public IntPtr pidl;
        [MarshalAs(UnmanagedType.Bool)]
        public bool fRecursive;
    }
}
