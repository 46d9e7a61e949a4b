/*
 * Event data carrying one file-system path. The internal constructor resolves a pidl into the path
 * at once, so the args stay usable after the shell frees the pidl.
 */
using System;
using System.Text;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    public class PathEventArgs : EventArgs
    {
        public PathEventArgs(string path)
        {
            Path = path;
        }

        internal PathEventArgs(IntPtr pidl)
            : this(PathFromPidl(pidl))
        {
        }

        private static string PathFromPidl(IntPtr pidl)
        {
            var builder = new StringBuilder(Constants.MAX_PATH);
            NativeMethods.SHGetPathFromIDList(pidl, builder);
            return builder.ToString();
        }

        public string Path { get; }
    }
}
