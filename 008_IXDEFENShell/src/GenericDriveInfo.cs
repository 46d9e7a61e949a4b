/*
 * Supplies only a stock drive icon, extracted from shell32.dll in the system folder. Asking for
 * the name or type throws NotSupportedException.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Media;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    internal class GenericDriveInfo : SHFileInfo
    {
        public override string DisplayName =>
            throw new NotSupportedException();

        public override string TypeName =>
            throw new NotSupportedException();

        private ImageSource _largeIcon;

        public override ImageSource LargeIcon =>
            LazyInitializer.EnsureInitialized(ref _largeIcon, GetLargeIcon);

        private ImageSource GetLargeIcon()
        {
            var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "shell32.dll");
            var icons = new[] { IntPtr.Zero };
            // A negative index selects the icon by resource id. One large icon is requested and no
            // small one. The call returns how many icons it extracted, so zero means none was
            // found.
            if (NativeMethods.ExtractIconEx(path, -9, icons, IntPtr.Zero, 1) == 0)
            {
                throw new FileNotFoundException();
            }

            return ImageHelper.FromHICONAndDestroy(icons[0]);
        }
    }
}
