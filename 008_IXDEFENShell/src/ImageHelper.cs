/*
 * Converts an icon handle into a frozen WPF image and destroys the handle, taking ownership of it
 * from the caller.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    internal static class ImageHelper
    {
        public static ImageSource FromHICONAndDestroy(IntPtr hicon)
        {
            // A zero handle gives null, and nothing is destroyed.
            if (hicon == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                var bit = Imaging.CreateBitmapSourceFromHIcon(
                    hicon,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions()
                );
                // Freezing lets the cached image be used from any thread.
                bit.Freeze();
                return bit;
            }
            finally
            {
                NativeMethods.DestroyIcon(hicon);
            }
        }
    }
}
