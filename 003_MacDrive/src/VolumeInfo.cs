using IXDEFEN.Devices.Storage;
using IXDEFEN.NativeIO;
using System;

namespace MacDrive
{
    /// <summary>
    /// Holds unsigned 64-bit counts, while IMacVolume exposes them as signed long.
    /// </summary>
    public struct VolumeInfo
    {
        public ulong FileCount;
        public ulong FolderCount;
    }

    public interface IMacVolume
    {
        /// <summary>The number of files the volume has.</summary>
        long FileCount { get; }

        /// <summary>The number of directories the volume has.</summary>
        long FolderCount { get; }
    }

    public interface IAPFSVolume
    {
        /// <summary>The number of volumes that exist in the same container we are in.</summary>
        int GetNumberOfVolumesInSameContainer();

        /// <summary>The number of snapshots that exist in the volume.</summary>
        int GetNumberOfSnapshotsInVolume();
    }

    public interface IHFSVolume
    {
    }

    /// <summary>
    /// Subclasses fill FileCount and FolderCount in their constructors; both stay 0 when the counts
    /// can't be read.
    /// </summary>
    public abstract class MacVolume : IMacVolume
    {
        protected internal MacVolume(IVolume volume)
        {
            Volume = volume;
        }

        protected IVolume Volume { get; }

        /// <summary>
        /// Creates a <see cref="IMacVolume"/> from an <see cref="IVolume"/>.
        /// </summary>
        /// <param name="volume">The volume to convert. Use <see cref="VolumeInfoExtensions.IsMacVolume"/> to check if the 
        /// volume is a Mac volume.</param>
        /// <returns>A <see cref="IMacVolume"/> object that represents some specifics about the volume.</returns>
        /// <exception cref="ArgumentNullException">The file system name of <paramref name="volume"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="volume"/> isn't a Mac volume.</exception>
        public static IMacVolume FromVolumeInfo(IVolume volume)
        {
            var fileSystem = volume.FileSystemName;
            // A null file system name throws here, whereas IsMacVolume returns false for it;
            // callers that check first never reach this throw.
            if (fileSystem == null)
                throw new ArgumentNullException();

            // Only the prefix is tested, so any file system name beginning with "HFS" is treated
            // as HFS+; the HFS check runs before the APFS check.
            if (fileSystem.StartsWith("HFS"))
            {
                return new HfsVolume(volume);
            }
            if (fileSystem.StartsWith("APFS"))
            {
                return new ApfsVolume(volume);
            }

            // Any name not starting with "HFS" or "APFS" ends up here, including an empty string.
            throw new ArgumentException($@"{volume} isn't a Mac volume.");
        }

        public override string ToString() => Volume.ToString();

        public long FileCount { get; protected set; }
        public long FolderCount { get; protected set; }
    }
}
