/*
 * Wraps an APFS volume. Its file and folder counts come from ApfsDriver during construction. Each
 * count method opens the device read-write, sends a buffered request with no input and reads a
 * reply header from a 4096-byte buffer. These methods have no catch, so open or request failures
 * reach the caller. Equality and hashing use the wrapped IVolume.
 */
using IXDEFEN.Devices.Storage;
using IXDEFEN.NativeIO;
using System;
using System.Runtime.InteropServices;

namespace MacDrive
{
    /// <summary>
    /// MacVolume.FromVolumeInfo creates this type when the file system name starts with "APFS".
    /// </summary>
    internal class ApfsVolume : MacVolume, IAPFSVolume
    {
        private const int APFS_IO_BUFFER_SIZE = 4096;

        private static readonly int APFS_IOCTL_GET_APFS_VOLUMES =
            Ioctl.CTL_CODE(FILE_DEVICE.CD_ROM_FILE_SYSTEM, 0x840, METHOD.BUFFERED, FILE.ANY_ACCESS);

        private static readonly int APFS_IOCTL_GET_VOLUME_SNAPSHOTS =
            Ioctl.CTL_CODE(FILE_DEVICE.CD_ROM_FILE_SYSTEM, 0x84B, METHOD.BUFFERED, FILE.ANY_ACCESS);

        private static readonly int APFS_IOCTL_GET_FILE_FOLDER_COUNT =
            Ioctl.CTL_CODE(FILE_DEVICE.CD_ROM_FILE_SYSTEM, 0x84D, METHOD.BUFFERED, FILE.ANY_ACCESS);

        private readonly string _devicePath;

        public ApfsVolume(IVolume volume) : base(volume)
        {
            // Only the device path is kept, and each query method opens its own short-lived handle
            // from it.
            _devicePath = volume.DeviceInterface.FilePath;

            var countResults = ApfsDriver.GetFileFolderCount(_devicePath);
            // The driver returns unsigned values, and under the default unchecked conversion any
            // value above long.MaxValue would become negative.
            FileCount = (long)countResults.FileCount;
            FolderCount = (long)countResults.FolderCount;
        }

        /// <summary>
        /// Uses the same wrapped volume as Equals, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Volume.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // For null or a non-ApfsVolume argument, null is passed to the wrapped volume's
            // Equals.
            return Volume.Equals((obj as ApfsVolume)?.Volume);
        }

        public int GetNumberOfVolumesInSameContainer()
        {
            using (var handle =
                NativeFile.OpenDevice(_devicePath,
                    NativeFile.DeviceAccessFlags.ReadOnlyMode | NativeFile.DeviceAccessFlags.WriteMode))
            using (var outputPool = HGlobal.Alloc(APFS_IO_BUFFER_SIZE))
            {
                // Passing null means the request sends no input buffer.
                handle.DeviceIoControl(APFS_IOCTL_GET_APFS_VOLUMES, null,
                    outputPool);

                // Only the header's VolumeCount is read, and the ushort is widened to int.
                return Marshal.PtrToStructure<MD_IOCTL_GET_APFS_VOLUMES_DATAOUT>(outputPool.Handle).VolumeCount;
            }
        }

        public int GetNumberOfSnapshotsInVolume()
        {
            using (var handle =
                NativeFile.OpenDevice(_devicePath,
                    NativeFile.DeviceAccessFlags.ReadOnlyMode | NativeFile.DeviceAccessFlags.WriteMode))
            using (var outputPool = HGlobal.Alloc(APFS_IO_BUFFER_SIZE))
            {
                handle.DeviceIoControl(APFS_IOCTL_GET_VOLUME_SNAPSHOTS, null,
                    outputPool);

                return Marshal.PtrToStructure<MD_IOCTL_GET_VOLUME_SNAPSHOTS_DATAOUT>(outputPool.Handle)
                    .SnapshotCount;
            }
        }

        private struct MACDRIVE_NAMED_OBJECT
        {
            public ushort NameLength;
        }

        /// <summary>
        /// The field order must match the driver's reply header, because the counts are read
        /// through this layout.
        /// </summary>
        private struct MD_IOCTL_GET_APFS_VOLUMES_DATAOUT
        {
            public uint Size;
            public Guid ContainerGUID;
            public ushort VolumeCount;
            public ulong CurrentVolumeObjectID;
        }

        private struct MD_IOCTL_GET_APFS_VOLUMES_VOLUME_DATA
        {
            public uint Size;
            public long Index;
            public ulong VolumeID;
            public Guid VolumeGUID;
            public MACDRIVE_NAMED_OBJECT VolumeName;
        }

        /// <summary>
        /// VolumeGUID and CurrentSnapshotID are declared here, but GetNumberOfSnapshotsInVolume
        /// reads only SnapshotCount.
        /// </summary>
        private struct MD_IOCTL_GET_VOLUME_SNAPSHOTS_DATAOUT
        {
            public uint Size;
            public Guid VolumeGUID;
            public ushort SnapshotCount;
            public long CurrentSnapshotID;
        }

        private struct MD_IOCTL_GET_VOLUME_SNAPSHOT_DATA
        {
            public uint Size;
            public long Index;
            public ulong SnapshotID;
            public MACDRIVE_NAMED_OBJECT SnapshotName;
        }
    }
}
