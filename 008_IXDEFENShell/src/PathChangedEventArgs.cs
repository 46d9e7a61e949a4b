/*
 * Event data for a rename, holding the old and new paths. The internal constructor converts two
 * pidls with SHGetPathFromIDList into buffers of MAX_PATH characters.
 */
using System;
using System.Text;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    public class PathChangedEventArgs : EventArgs
    {
        public PathChangedEventArgs(string oldPath, string newPath)
        {
            OldPath = oldPath;
            NewPath = newPath;
        }

        internal PathChangedEventArgs(IntPtr oldPidl, IntPtr newPidl)
            : this(PathFromPidl(oldPidl), PathFromPidl(newPidl))
        {
        }

        /// <summary>
        /// Conversion happens at construction, while the pidls are still valid.
        /// </summary>
        private static string PathFromPidl(IntPtr pidl)
        {
            var builder = new StringBuilder(Constants.MAX_PATH);
            NativeMethods.SHGetPathFromIDList(pidl, builder);
            return builder.ToString();
        }

        public string OldPath { get; }

        public string NewPath { get; }
    }
}
