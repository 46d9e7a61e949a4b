/*
 * Base for shell descriptions of items: display name, type name and large icon. Static members
 * hand out shared instances for the computer, a generic file, folder or drive, and one per file
 * extension, while ForPath builds a new instance on each call. IconSyncRoot is the lock that
 * subclasses take around their icon queries.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Media;
using IXDEFEN.Shell.Native;

namespace IXDEFEN.Shell
{
    public abstract class SHFileInfo
    {
        internal static readonly object IconSyncRoot = new object();

        private static SHFileInfo _computer;
        private static SHFileInfo _genericFile;
        private static SHFileInfo _genericFolder;
        private static SHFileInfo _genericDrive;

        /// <summary>
        /// Cache for ForFileType, keyed by lower-case extension. Entries are never removed, and
        /// every access locks the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, SHFileInfo> _fileInfosByTypes =
            new Dictionary<string, SHFileInfo>();

        protected internal SHFileInfo()
        {
        }

        public abstract string DisplayName { get; }

        public abstract string TypeName { get; }

        public abstract ImageSource LargeIcon { get; }

        public static SHFileInfo Computer =>
            LazyInitializer.EnsureInitialized(
                ref _computer,
                () => { return new ComputerInfo(); }
            );

        public static SHFileInfo GenericFile =>
            LazyInitializer.EnsureInitialized(
                ref _genericFile,
                () => { return new GenericFileOrFolderInfo("file", FILE_ATTRIBUTE.NORMAL); }
            );

        public static SHFileInfo GenericFolder =>
            LazyInitializer.EnsureInitialized(
                ref _genericFolder,
                () => { return new GenericFileOrFolderInfo("folder", FILE_ATTRIBUTE.DIRECTORY); }
            );

        public static SHFileInfo GenericDrive =>
            LazyInitializer.EnsureInitialized(
                ref _genericDrive,
                () => { return new GenericDriveInfo(); }
            );

        /// <summary>
        /// For example, "Report.PDF" gives ".PDF", then ".pdf", which is looked up or added once. A
        /// name with no extension, or a null or empty one, falls back to "file", so all such names
        /// share one entry.
        /// </summary>
        public static SHFileInfo ForFileType(string pathOrName)
        {
            pathOrName = Path.GetExtension(pathOrName);
            if (string.IsNullOrEmpty(pathOrName))
            {
                pathOrName = "file";
            }

            pathOrName = pathOrName.ToLower();

            lock (_fileInfosByTypes)
            {
                if (!_fileInfosByTypes.TryGetValue(pathOrName, out var existing))
                {
                    existing = new GenericFileOrFolderInfo(pathOrName, FILE_ATTRIBUTE.NORMAL);
                    _fileInfosByTypes.Add(pathOrName, existing);
                }

                return existing;
            }
        }

        /// <summary>
        /// Not cached: every call makes a fresh instance that queries the shell again.
        /// </summary>
        public static SHFileInfo ForPath(string path)
        {
            return new FileOrFolderInfo(path);
        }
    }
}
