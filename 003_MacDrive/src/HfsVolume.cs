/*
 * Reads HFS file and folder counts once, at construction, from a fixed-name entry under the
 * volume's GUID path. If the open returns null, both counts stay at zero. Equality and hashing use
 * the wrapped volume.
 */
using IXDEFEN.Devices.Storage;
using IXDEFEN.NativeIO;
using System.IO;
using System.Runtime.InteropServices;

namespace MacDrive
{
    /// <summary>
    /// With Pack = 1, the counts follow the flag byte directly: FilesOnDisk at offset 513 and
    /// FoldersOnDisk at 517.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct HfsVolumeInformation
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)] 
        public byte[] VolumeHeader;

        [MarshalAs(UnmanagedType.U1)]
        public bool IsFolder;

        public uint FilesOnDisk;
        public uint FoldersOnDisk;
    }

    internal class HfsVolume : MacVolume, IHFSVolume
    {
        public HfsVolume(IVolume volume) : base(volume)
        {
            using (var stream = NativeFile.TryOpenFile(Path.Combine(volume.GuidPath, HfsStream.HFS_INFORMATION_STREAM_FILENAME),
                NativeFile.AccessFlags.GenericRead, NativeFile.ShareFlags.Read, NativeFile.CreationDisposition.OpenAlways,
                NativeFile.FileAttributes.Normal))
            {
                if (stream != null)
                {
                    // Unmarshals the packed record: the 512-byte header, the flag byte, then the
                    // two 32-bit counts.
                    var info = stream.ReadStruct<HfsVolumeInformation>();

                    FileCount = info.FilesOnDisk;
                    FolderCount = info.FoldersOnDisk;

                    return;
                }
            }
        }

        public override int GetHashCode()
        {
            return Volume.GetHashCode();
        }

        /// <summary>
        /// Compares only the wrapped volumes, and gives null for any argument that is not an
        /// HfsVolume.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Volume.Equals((obj as HfsVolume)?.Volume);
        }
    }
}
