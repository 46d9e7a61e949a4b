/*
 * Looks up a special shell folder's pidl and wraps it in an owning PIDL that the caller must
 * dispose. Any HRESULT other than zero is thrown as an exception.
 */
using System.Runtime.InteropServices;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    internal static class SpecialFolder
    {
        public static PIDL GetLocation(CSIDL csidl)
        {
            var hr = NativeMethods.SHGetSpecialFolderLocation(
                System.IntPtr.Zero,
                csidl,
                out var pidlDrives);
            if (hr == 0)
            {
                return PIDL.Wrap(pidlDrives);
            }

            throw Marshal.GetExceptionForHR(hr);
        }
    }
}
