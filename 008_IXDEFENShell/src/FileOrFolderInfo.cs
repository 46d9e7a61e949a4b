/*
 * Describes one real file or folder by its path. Name and type come from SHGetFileInfo on the
 * path, so the item must exist. The large icon is looked up by index in the shell's extra-large
 * system image list instead of taken from the default icon handle. Each value is computed once per
 * instance and cached.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    internal class FileOrFolderInfo : SHFileInfo
    {
        private readonly string _path;
        private string _displayName;
        private string _typeName;
        private ImageSource _largeIcon;

        public FileOrFolderInfo(string path)
        {
            _path = path;
        }

        public override string DisplayName =>
            LazyInitializer.EnsureInitialized(ref _displayName, GetDisplayName);

        /// <summary>
        /// A zero return, for example for a path that does not exist, becomes
        /// InvalidOperationException.
        /// </summary>
        private string GetDisplayName()
        {
            var info = new SHFILEINFO();
            if (NativeMethods.SHGetFileInfo(
                    _path,
                    FILE_ATTRIBUTE.NONE,
                    ref info,
                    Marshal.SizeOf(typeof(SHFILEINFO)),
                    SHGFI.DisplayName) == IntPtr.Zero)
            {
                throw new InvalidOperationException();
            }

            return info.szDisplayName;
        }

        public override string TypeName =>
            LazyInitializer.EnsureInitialized(ref _typeName, GetTypeName);

        private string GetTypeName()
        {
            var info = new SHFILEINFO();
            if (NativeMethods.SHGetFileInfo(
                    _path,
                    FILE_ATTRIBUTE.NONE,
                    ref info,
                    Marshal.SizeOf(typeof(SHFILEINFO)),
                    SHGFI.TypeName) == IntPtr.Zero)
            {
                throw new InvalidOperationException();
            }

            return info.szTypeName;
        }

        public override ImageSource LargeIcon =>
            LazyInitializer.EnsureInitialized(ref _largeIcon, GetLargeIcon);

        private ImageSource GetLargeIcon()
        {
            var info = new SHFILEINFO();
            // The whole icon lookup, image list included, runs under the lock shared by all
            // SHFileInfo icon queries.
            lock (IconSyncRoot)
            {
                // Only info.iIcon, the item's index in the system image list, is taken from this
                // call; the icon handle it also returns is destroyed at once.
                if (NativeMethods.SHGetFileInfo(
                        _path,
                        FILE_ATTRIBUTE.NONE,
                        ref info,
                        Marshal.SizeOf(typeof(SHFILEINFO)),
                        SHGFI.Icon) == IntPtr.Zero)
                {
                    throw new InvalidOperationException();
                }
                NativeMethods.DestroyIcon(info.hIcon);

                var iidImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");
                // A negative HRESULT is a failure and is thrown. The image list comes back as a
                // COM object that must be released.
                var hr = NativeMethods.SHGetImageList(SHIL.EXTRALARGE, ref iidImageList, out var imageList);
                if (hr < 0)
                {
                    throw Marshal.GetExceptionForHR(hr);
                }

                try
                {
                    // The new icon handle is owned here and is destroyed by FromHICONAndDestroy.
                    hr = imageList.GetIcon(info.iIcon, ILD.TRANSPARENT, out var hicon);
                    if (hr < 0)
                    {
                        throw Marshal.GetExceptionForHR(hr);
                    }

                    return ImageHelper.FromHICONAndDestroy(hicon);
                }
                finally
                {
                    // Runs on every path out of the try, including a failed GetIcon, so the COM
                    // reference is never kept.
                    Marshal.ReleaseComObject(imageList);
                }
            }
        }
    }
}
