using IXDEFEN.Devices;
using IXDEFEN.Storage.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXDEFEN.Storage
{
    /// <summary>
    /// MediaType and DeviceType here resolve to the enums in IXDEFEN.Storage, not to the native
    /// MediaType of the device storage code.
    /// </summary>
    public interface IDisk : IStorageObject
    {
        IDeviceInterface DiskInterface { get; }
        IPartitionCollection Partitions { get; }
        IEnumerable<IVolume> RelatedVolumes { get; }
        IEnumerable<Extent> FreeExtents { get; }
        bool IsTrimEnabled { get; }
        bool IncursSeekPenalty { get; }
        bool IsSSD { get; }
        string Vendor { get; }
        string Product { get; }
        string ProductRevision { get; }
        string SerialNumber { get; }
        bool IsRemovableMedia { get; }
        bool ContainsSystemResources { get; }
        long AvailableSize { get; }
        bool IsDynamic { get; }
        /// <summary>
        /// Has a setter, unlike IsReadOnly, and sits beside SetReadOnlyAsync.
        /// </summary>
        bool IsCurrentlyReadOnly { get; set; }
        bool IsReadOnly { get; }
        PartitionStyle PartitionStyle { get; }
        string FriendlyName { get; }
        string Name { get; }
        int BytesPerSector { get; }
        long Size { get; }
        MediaType MediaType { get; }
        DeviceType DeviceType { get; }
        int DeviceNumber { get; }
        BusType BusType { get; }
        string DiskAddress { get; }
        string FilePath { get; }
        string LocationPath { get; }
        DiskStatus Status { get; }
        bool IsOnline { get; }

        Task SetReadOnlyAsync(bool readOnly);
        Task SetOnlineAsync(bool online);
        Task CleanAsync(bool force);
        Task EjectRemovableMediaAsync();
        Task RequeryRemovableMediaAsync();
        Task<bool> TryTrimAsync(long startingOffset, long length);
        Task InitializeAsync(PartitionStyle partitionStyle);
    }
}
