using IXDEFEN.Devices.Storage;
using System;
using IXDEFEN.NativeIO;

namespace MacDrive
{
    public static class VolumeInfoExtensions
    {

        /// <summary>
        /// Determines if the volume has a valid macOS file system (e.g., APFS or HFS+)
        /// </summary>
        /// <param name="volume">The volume to check for macOS compatibility.</param>
        /// <returns>Whether the <paramref name="volume" /> is valid or not.</returns>
        public static bool IsMacVolume(this IVolume volume)
        {
            var fileSystem = volume.FileSystemName;
            if (fileSystem == null)
                return false;

            // Matching is case-sensitive and culture-sensitive, because StartsWith(string) uses
            // the current culture.
            return fileSystem.StartsWith("HFS") || fileSystem.StartsWith("APFS");
        }

        /// <summary>
        /// If <paramref name="volume" /> is a macOS volume it returns a <see cref="IMacVolume" /> else <see langword="null" />.
        /// </summary>
        /// <param name="volume">The volume to check for macOS compatibility.</param>
        /// <returns>If <paramref name="volume" /> is a macOS volume it returns a <see cref="IMacVolume" /> else <see langword="null" />.</returns>
        public static IMacVolume AsMacVolume(this IVolume volume)
        {
            // A non-Mac volume yields null rather than an exception, so FromVolumeInfo's throws
            // aren't reached from here.
            return !volume.IsMacVolume() ? null : MacVolume.FromVolumeInfo(volume);
        }

        /// <summary>
        /// If <paramref name="volume" /> is a APFS volume it returns a <see cref="IAPFSVolume" /> else <see langword="null" />.
        /// </summary>
        /// <param name="volume">The volume to check for APFS compatibility.</param>
        /// <returns>If <paramref name="volume" /> is a APFS volume it returns a <see cref="IAPFSVolume" /> else <see langword="null" />.</returns>
        public static IAPFSVolume AsAPFSVolume(this IVolume volume)
        {
            // Each call builds a new volume object, so the driver is queried again each time; the
            // cast gives null for HFS volumes.
            return volume.AsMacVolume() as IAPFSVolume;
        }

        /// <summary>
        /// If <paramref name="volume" /> is a HFS+ volume it returns a <see cref="IHFSVolume" /> else <see langword="null" />.
        /// </summary>
        /// <param name="volume">The volume to check for HFS+ compatibility.</param>
        /// <returns>If <paramref name="volume" /> is a HFS+ volume it returns a <see cref="IHFSVolume" /> else <see langword="null" />.</returns>
        public static IHFSVolume AsHFSVolume(this IVolume volume)
        {
            // Gives null for APFS volumes because ApfsVolume doesn't implement IHFSVolume.
            return volume.AsMacVolume() as IHFSVolume;
        }
    }
}
