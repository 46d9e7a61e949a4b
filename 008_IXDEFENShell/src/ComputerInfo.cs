/*
 * Describes the Computer (drives) folder by asking SHGetFileInfo about its pidl, with one query
 * each for display name, type name and icon. SHGFI.PIDL tells the call that its first argument is
 * a pidl, not a path. Each value is computed on first read and then cached.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Media;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    internal class ComputerInfo : SHFileInfo
    {
        private string _displayName;
        private string _typeName;
        private ImageSource _largeIcon;

        /// <summary>
        /// If two threads race, GetDisplayName may run twice and one result is kept. If it throws,
        /// nothing is cached and the next read tries again.
        /// </summary>
        public override string DisplayName =>
            LazyInitializer.EnsureInitialized(ref _displayName, GetDisplayName);

        private string GetDisplayName()
        {
            // Each getter fetches and frees its own pidl, so no native memory outlives the call.
            using (var pidlDrives = SpecialFolder.GetLocation(CSIDL.DRIVES))
            {
                var info = new SHFILEINFO();
                if (NativeMethods.SHGetFileInfo(
                        pidlDrives.Handle,
                        FILE_ATTRIBUTE.NONE,
                        ref info,
                        Marshal.SizeOf(typeof(SHFILEINFO)),
                        SHGFI.DisplayName | SHGFI.PIDL) == IntPtr.Zero)
                {
                    // A zero return means the shell could not describe the item.
                    throw new InvalidOperationException();
                }

                return info.szDisplayName;
            }
        }

        public override string TypeName =>
            LazyInitializer.EnsureInitialized(ref _typeName, GetTypeName);

        private string GetTypeName()
        {
            using (var pidlDrives = SpecialFolder.GetLocation(CSIDL.DRIVES))
            {
                var info = new SHFILEINFO();
                if (NativeMethods.SHGetFileInfo(
                        pidlDrives.Handle,
                        FILE_ATTRIBUTE.NONE,
                        ref info,
                        Marshal.SizeOf(typeof(SHFILEINFO)),
                        SHGFI.TypeName | SHGFI.PIDL) == IntPtr.Zero)
                {
                    throw new InvalidOperationException();
                }

                return info.szTypeName;
            }
        }

        public override ImageSource LargeIcon =>
            LazyInitializer.EnsureInitialized(ref _largeIcon, GetLargeIcon);

        private ImageSource GetLargeIcon()
        {
            using (var pidlDrives = SpecialFolder.GetLocation(CSIDL.DRIVES))
            {
                var info = new SHFILEINFO();
                // Shares this lock with every other SHFileInfo icon query, so only one such query
                // runs at a time.
                lock (IconSyncRoot)
                {
                    if (NativeMethods.SHGetFileInfo(
                            pidlDrives.Handle,
                            FILE_ATTRIBUTE.NONE,
                            ref info,
                            Marshal.SizeOf(typeof(SHFILEINFO)),
                            SHGFI.Icon | SHGFI.PIDL) == IntPtr.Zero)
                    {
                        throw new InvalidOperationException();
                    }
                }

                // The returned icon handle is owned here; FromHICONAndDestroy converts it and then
                // destroys it.
                return ImageHelper.FromHICONAndDestroy(info.hIcon);
            }
        }
    }
}
