using IXDEFEN.Storage.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXDEFEN.Storage
{
    public interface IVolume : IStorageObject
    {
        IEnumerable<IPartition> RelatedPartitions { get; }
        IEnumerable<IDisk> RelatedDisks { get; }
        IVolumeFileSystem FileSystem { get; }
        Guid OriginalObjectID { get; }
        Guid CurrentObjectID { get; }
        IEnumerable<string> MountPoints { get; }
        string FriendlyName { get; }
        string[] GuidPathNames { get; }
        SupportedFileSystemFormat[] SupportedFileSystemFormats { get; }
        FileSystemType RecommendedFileSystemType { get; }
        bool NoDefaultDriveLetter { get; }
        bool IsShadowCopy { get; }
        bool IsFullVolumeEncrypted { get; }
        bool IsDirty { get; }
        bool NTFSNotSupported { get; }
        bool FAT32NotSupported { get; }
        bool FATNotSupported { get; }
        bool ReFSNotSupported { get; }
        bool IsInstallable { get; }
        bool IsFormatting { get; }
        bool FormattingNotSupported { get; }
        bool CanExtend { get; }
        bool CanShrink { get; }
        bool IsHidden { get; }
        bool IsReadOnly { get; }
        bool IsActive { get; }
        bool ContainsSystemResources { get; }
        long Size { get; }
        VolumeStatus Status { get; }
        bool IsOnline { get; }
        string FilePath { get; }

        /// <summary>
        /// The order is compression, quick, force, as in IPartition; the service's FormatEx takes
        /// force, quick, compression.
        /// </summary>
        Task FormatAsync(string fileSystemType, short fileSystemRevision, int desiredUnitAllocationSize, string label, bool enableCompression, bool quick, bool force);
        Task AddAccessPathAsync(string accessPath);
    }
}
