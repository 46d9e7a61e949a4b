using System;
using System.Runtime.InteropServices;
using System.Text;

namespace IXDEFEN.Shell.Native
{
    internal static class NativeMethods
    {
        /// <summary>
        /// Returns 0 on failure. The same string yields the same message id in every process, in
        /// the range 0xC000 to 0xFFFF.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int RegisterWindowMessage(string lpString);

        /// <summary>
        /// Returns 0 on failure; otherwise the id to pass to SHChangeNotifyDeregister. wMsg is
        /// posted to hwnd for each matching event.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHChangeNotifyRegister(IntPtr hwnd, SHCNRF fSources, SHCNE fEvents, int wMsg, int cEntries,
            [MarshalAs(UnmanagedType.LPArray)] SHChangeNotifyEntry[] pshcne);

        [DllImport("shell32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SHChangeNotifyDeregister(int ulID);

        /// <summary>
        /// With SHCNF.PATHW both items are UTF-16 paths, which matches CharSet.Unicode.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern void SHChangeNotify(SHCNE wEventId, SHCNF uFlags, string dwItem1, string dwItem2);

        /// <summary>
        /// For events without items, such as ASSOCCHANGED, pass IntPtr.Zero twice.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern void SHChangeNotify(SHCNE wEventId, SHCNF uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// The returned pidl belongs to the caller and must be freed with CoTaskMemFree.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, CSIDL nFolder, out IntPtr ppidl);

        /// <summary>
        /// cbFileInfo must be Marshal.SizeOf of SHFILEINFO. With SHGFI.Icon the caller owns
        /// psfi.hIcon and must release it with DestroyIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, FILE_ATTRIBUTE dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, SHGFI uFlags);

        /// <summary>
        /// With SHGFI.PIDL the first argument is an item id list instead of a path.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(IntPtr pidl, FILE_ATTRIBUTE dwFileAttributes, ref SHFILEINFO psfi, int cbFileInfo, SHGFI uFlags);

        /// <summary>
        /// riid must hold the IImageList GUID. The result is an HRESULT, where 0 means success.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern int SHGetImageList(SHIL iImageList, ref Guid riid, out IImageList ppv);

        /// <summary>
        /// Every handle written to phiconLarge must later be released with DestroyIcon.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phiconLarge, IntPtr phiconSmall, int nIcons);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// pszPath needs a capacity of at least 260 characters. Returns false for items without a
        /// file-system path.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);

        /// <summary>
        /// pppidl receives a pointer to the event's two pidls, plEvent the event id.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern IntPtr SHChangeNotification_Lock(IntPtr hChange, int dwProcId, out IntPtr pppidl, out SHCNE plEvent);

        /// <summary>
        /// Pair every successful Lock with Unlock; the pidls stay valid only until then.
        /// </summary>
        [DllImport("shell32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SHChangeNotification_Unlock(IntPtr hLock);
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct SHChangeNotifyEntry
    {
        public IntPtr pidl;
        [MarshalAs(UnmanagedType.Bool)]
        public bool fRecursive;
    }

    /// <summary>
    /// Shell change events (SHCNE_*).
    /// </summary>
    [Flags]
    internal enum SHCNE : uint
    {
        /// <summary>
        /// Values must match SHCNE_* and are OR-ed together for registration.
        /// </summary>
        RENAMEITEM = 0x00000001,
        CREATE = 0x00000002,
        DELETE = 0x00000004,
        MKDIR = 0x00000008,
        RMDIR = 0x00000010,
        MEDIAINSERTED = 0x00000020,
        MEDIAREMOVED = 0x00000040,
        DRIVEREMOVED = 0x00000080,
        DRIVEADD = 0x00000100,
        NETSHARE = 0x00000200,
        NETUNSHARE = 0x00000400,
        ATTRIBUTES = 0x00000800,
        UPDATEDIR = 0x00001000,
        SERVERDISCONNECT = 0x00004000,
        UPDATEIMAGE = 0x00008000,
        DRIVEADDGUI = 0x00010000,
        RENAMEFOLDER = 0x00020000,
        FREESPACE = 0x00040000,
        ASSOCCHANGED = 0x08000000,
    }

    [Flags]
    internal enum SHCNRF
    {
        ShellLevel = 0x0002,
        /// <summary>
        /// With NewDelivery, wParam is a handle for SHChangeNotification_Lock rather than a pointer
        /// to pidls.
        /// </summary>
        NewDelivery = 0x8000,
    }

    [Flags]
    internal enum SHCNF : uint
    {
        PATHW = 0x0005,
        /// <summary>
        /// Makes SHChangeNotify return only after the notification has been delivered.
        /// </summary>
        FLUSH = 0x1000,
    }

    [Flags]
    internal enum SHGFI : uint
    {
        PIDL = 0x000000008,
        /// <summary>
        /// Describes the item by its name and attributes without touching disk, so the path need
        /// not exist.
        /// </summary>
        UseFileAttributes = 0x000000010,
        Icon = 0x000000100,
        DisplayName = 0x000000200,
        TypeName = 0x000000400,
    }

    [Flags]
    internal enum FILE_ATTRIBUTE : uint
    {
        NONE = 0,
        DIRECTORY = 0x00000010,
        NORMAL = 0x00000080,
    }

    /// <summary>
    /// System image lists SHGetImageList returns.
    /// </summary>
    internal enum SHIL
    {
        LARGE = 0,
        SMALL = 1,
        EXTRALARGE = 2,
    }

    [Flags]
    internal enum ILD : uint
    {
        NORMAL = 0x00000000,
        TRANSPARENT = 0x00000001,
    }

    /// <summary>
    /// The image list COM interface, declared up to GetIcon in its vtable order.
    /// </summary>
    [ComImport]
    [Guid("46EB5926-582E-4017-9FDF-E8998DAA0950")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IImageList
    {
        /// <summary>
        /// Member order is the vtable order; inserting or reordering members calls the wrong native
        /// method.
        /// </summary>
        [PreserveSig] int Add(IntPtr hbmImage, IntPtr hbmMask, out int pi);
        [PreserveSig] int ReplaceIcon(int i, IntPtr hicon, out int pi);
        [PreserveSig] int SetOverlayImage(int iImage, int iOverlay);
        [PreserveSig] int Replace(int i, IntPtr hbmImage, IntPtr hbmMask);
        [PreserveSig] int AddMasked(IntPtr hbmImage, int crMask, out int pi);
        [PreserveSig] int Draw(IntPtr pimldp);
        [PreserveSig] int Remove(int i);
        /// <summary>
        /// The returned icon belongs to the caller, who must call DestroyIcon on it.
        /// </summary>
        [PreserveSig] int GetIcon(int i, ILD flags, out IntPtr picon);
    }
}
