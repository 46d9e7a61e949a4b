/*
 * Describes a kind of item, not a real one. Every query passes UseFileAttributes, so SHGetFileInfo
 * judges by the given name and attributes and never touches the disk. That gives the name, type
 * text and icon for, say, a folder or a .txt file that need not exist. Results are cached per
 * instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    internal class GenericFileOrFolderInfo : SHFileInfo
    {
        private readonly string _unusedName;
        private readonly FILE_ATTRIBUTE _attributes;
        private string _displayName;
        private string _typeName;
        private ImageSource _largeIcon;

        /// <summary>
        /// With UseFileAttributes the name matters only through its extension. For example, ".pdf"
        /// with NORMAL gives the type and icon registered for that extension.
        /// </summary>
        public GenericFileOrFolderInfo(string unusedName, FILE_ATTRIBUTE attributes)
        {
            _unusedName = unusedName;
            _attributes = attributes;
        }

        public override string DisplayName =>
            LazyInitializer.EnsureInitialized(ref _displayName, GetDisplayName);

        private string GetDisplayName()
        {
            var info = new SHFILEINFO();
            if (NativeMethods.SHGetFileInfo(
                    _unusedName,
                    _attributes,
                    ref info,
                    Marshal.SizeOf(typeof(SHFILEINFO)),
                    SHGFI.DisplayName | SHGFI.UseFileAttributes) == IntPtr.Zero)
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
                    _unusedName,
                    _attributes,
                    ref info,
                    Marshal.SizeOf(typeof(SHFILEINFO)),
                    SHGFI.TypeName | SHGFI.UseFileAttributes) == IntPtr.Zero)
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
            // Only the shell call runs under the shared icon lock; the returned handle is
            // converted after the lock is released.
            lock (IconSyncRoot)
            {
                if (NativeMethods.SHGetFileInfo(
                        _unusedName,
                        _attributes,
                        ref info,
                        Marshal.SizeOf(typeof(SHFILEINFO)),
                        SHGFI.Icon | SHGFI.UseFileAttributes) == IntPtr.Zero)
                {
                    throw new InvalidOperationException();
                }
            }

            // A zero handle makes FromHICONAndDestroy return null, which LazyInitializer rejects
            // with InvalidOperationException.
            return ImageHelper.FromHICONAndDestroy(info.hIcon);
        }
    }
}
