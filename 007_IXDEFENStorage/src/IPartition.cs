using IXDEFEN.Storage.Core;
using System;
using System.Threading.Tasks;

namespace IXDEFEN.Storage
{
    /// <summary>
    /// A partition of a disk; the GPT and MBR interfaces below add the fields only one partition
    /// style has.
    /// </summary>
    public interface IPartition : IStorageObject
    {
        SupportedFileSystemFormat[] SupportedFileSystemFormats { get; }
        /// <summary>
        /// Nullable because a partition need not have a drive letter.
        /// </summary>
        char? DriveLetter { get; }
        long Size { get; }
        bool IsSystemPartition { get; }
        PartitionStyle Style { get; }
        IDisk Disk { get; }
        int PartitionNumber { get; }
        long Offset { get; }

        Task AssignDriveLetterAsync(char driveLetter);
        Task DeleteAsync(bool force);
        /// <summary>
        /// The order here is compression, quick, force; the service's format calls take force,
        /// quick, compression, so match arguments by name.
        /// </summary>
        Task FormatAsync(string fileSystemType, short fileSystemRevision, int desiredUnitAllocationSize, string label, bool enableCompression, bool quick, bool force);
    }

    public interface IGptPartition : IPartition
    {
        Guid PartitionID { get; }
        Guid PartitionType { get; }
        GptPartitionAttributes Attributes { get; }
        string Name { get; }

        Task ChangeTypeAsync(Guid partitionType, bool force);
    }

    public interface IMbrPartition : IPartition
    {
        /// <summary>
        /// A single byte, where a GPT partition's type is a Guid.
        /// </summary>
        byte PartitionType { get; }
        bool IsBootable { get; }
        bool IsRecognizedPartition { get; }
        uint HiddenSectorCount { get; }
    }
}
