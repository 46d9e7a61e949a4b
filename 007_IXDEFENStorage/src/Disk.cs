/*
 * Wraps one VDS disk object, loading its properties on the VDS queue and caching them in
 * change-notifying properties. The constructor reads a VDS_DISK_PROP2 snapshot once and fixes the
 * values that never change afterwards: device path, location, bus, device number and device
 * interface. It then calls Update, which refreshes the changeable values and, for online disks,
 * also reads the storage device descriptor, free extents, TRIM and seek-penalty data before
 * refreshing the partition collection. Free extents come from VDS, or for RAW disks from one
 * computed range. Each VDS access first checks that it runs on StorageProvider.VdsQueue.
 */
using IXDEFEN.Devices;
using IXDEFEN.NativeIO;
using IXDEFEN.Storage.Com;
using IXDEFEN.Storage.Core;
using IXDEFEN.Storage.Helpers;
using IXDEFEN.Storage.Native;
using IXDEFEN.Storage.Vds;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage
{
    #region Imports

    using static Conversions;
    using static NativeIO.NativeFile;
    using VdsDiskFlag = VDS_DISK_FLAG;

    #endregion Imports

    internal partial class Disk
        : VdsStorageObject, IDisk
    {
        #region Consts

        /// <summary>
        /// Alignment passed to QueryFreeExtents when FreeExtents is built.
        /// </summary>
        internal const int DefaultPartitionAlignment = 1 * OneMB;

        #endregion Consts

        #region Constructors

        /// <summary>
        /// Must be called on the VDS queue. Partitions is created and FilePath is set before Update
        /// runs, because Update reads FilePath and calls Partitions.Refresh for online disks.
        /// Reordering these steps would make Update see an unset path or a null collection.
        /// </summary>
        public Disk(StorageProvider storageProvider, ComObject diskObject)
            : base(storageProvider, diskObject)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            Partitions = new PartitionCollection(this);

            // One property snapshot feeds both the values set once below and Update, so VDS is
            // queried only once during construction.
            VDS_DISK_PROP2 properties = GetProperties();

            OriginalObjectID = properties.id;
            Status = properties.status;
            PartitionStyle = properties.PartitionStyle;
            FilePath = properties.pwszDevicePath;
            LocationPath = properties.pwszLocationPath;
            DiskAddress = properties.pwszDiskAddress;
            BusType = properties.BusType;
            DeviceNumber = DeviceNumberHelper.FromPath(FilePath);
            DeviceType = properties.dwDeviceType;

            // DiskInterface stays null when no device interface matches the path; such a Disk is
            // equal only to itself.
            if (StorageProvider.DeviceProvider.DeviceInterfaces.TryGet(FilePath, out IDeviceInterface deviceInterface))
            {
                DiskInterface = deviceInterface;
            }

            // Sets CurrentObjectID for the first time and sets Status and PartitionStyle again
            // from the same snapshot.
            Update(properties);
        }

        #endregion Constructors

        #region Private Methods

        /// <summary>
        /// Takes a fresh property snapshot; used after operations and on modification notices.
        /// </summary>
        private void Update()
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            VDS_DISK_PROP2 properties = GetProperties();
            Update(properties);
        }

        private void Update(VDS_DISK_PROP2 properties)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // Goes through the CurrentObjectID setter, so a changed id moves the previous id into
            // LastKnownObjectID.
            CurrentObjectID = properties.id;
            Status = properties.status;
            MediaType = properties.dwMediaType;
            Size = (long)properties.ullSize;
            BytesPerSector = (int)properties.ulBytesPerSector;
            Name = properties.pwszFriendlyName;
            FriendlyName = properties.pwszFriendlyName;
            PartitionStyle = properties.PartitionStyle;
            // ulFlags is read as VDS_DISK_FLAG, and each boolean tests one bit of it.
            IsReadOnly = ((VdsDiskFlag)properties.ulFlags).HasFlag(VdsDiskFlag.VDS_DF_READ_ONLY);
            IsCurrentlyReadOnly = ((VdsDiskFlag)properties.ulFlags).HasFlag(VdsDiskFlag.VDS_DF_CURRENT_READ_ONLY);
            IsDynamic = ((VdsDiskFlag)properties.ulFlags).HasFlag(VdsDiskFlag.VDS_DF_DYNAMIC);
            // AvailableSize is the whole disk size, not the size minus its partitions.
            AvailableSize = (long)properties.ullSize;
            // True when any one of the system, boot, page-file, hibernation-file or crash-dump
            // flags is set.
            ContainsSystemResources = ((VdsDiskFlag)properties.ulFlags).HasFlag(VdsDiskFlag.VDS_DF_SYSTEM_DISK) ||
                ((VdsDiskFlag)properties.ulFlags).HasFlag(VdsDiskFlag.VDS_DF_BOOT_DISK) ||
                ((VdsDiskFlag)properties.ulFlags).HasFlag(VdsDiskFlag.VDS_DF_PAGEFILE_DISK) ||
                ((VdsDiskFlag)properties.ulFlags).HasFlag(VdsDiskFlag.VDS_DF_HIBERNATIONFILE_DISK) ||
                ((VdsDiskFlag)properties.ulFlags).HasFlag(VdsDiskFlag.VDS_DF_CRASHDUMP_DISK);

            // Other statuses skip every device query. Vendor, serial number, free extents, TRIM
            // and seek-penalty values then keep what they held before, and the partitions are not
            // refreshed.
            if (properties.status == DiskStatus.Online)
            {
                STORAGE_DEVICE_DESCRIPTOR deviceDescriptor = DeviceDescriptorHelper.FromPath(FilePath);

                Vendor = deviceDescriptor.VendorId;
                Product = deviceDescriptor.ProductId;
                ProductRevision = deviceDescriptor.ProductRevision;
                SerialNumber = deviceDescriptor.SerialNumber;
                IsRemovableMedia = deviceDescriptor.RemovableMedia;

                // PartitionStyle has already been updated above, so GetFreeExtents branches on the
                // current style.
                FreeExtents = GetFreeExtents();

                using (var diskFile = OpenDevice(FilePath, DeviceAccessFlags.Read))
                {
                    STORAGE_PROPERTY_QUERY query = new STORAGE_PROPERTY_QUERY()
                    {
                        PropertyId = STORAGE_PROPERTY_ID.StorageDeviceTrimProperty,
                        QueryType = STORAGE_QUERY_TYPE.PropertyStandardQuery
                    };

                    // A failed query leaves IsTrimEnabled unchanged. The query struct is then
                    // reused with only its property id changed.
                    if (diskFile.TryDeviceIoControl(IOCTL_STORAGE.QUERY_PROPERTY, query, out DEVICE_TRIM_DESCRIPTOR trimDescriptor))
                    {
                        IsTrimEnabled = trimDescriptor.TrimEnabled;
                    }

                    query.PropertyId = STORAGE_PROPERTY_ID.StorageDeviceSeekPenaltyProperty;

                    // On failure, IncursSeekPenalty keeps its previous value, which starts as
                    // true.
                    if (diskFile.TryDeviceIoControl(IOCTL_STORAGE.QUERY_PROPERTY, query, out DEVICE_SEEK_PENALTY_DESCRIPTOR seekPenaltyDescriptor))
                    {
                        IncursSeekPenalty = seekPenaltyDescriptor.IncursSeekPenalty;
                    }
                }

                Partitions.Refresh();
            }
        }

        /// <summary>
        /// RAW disks get one computed extent. Other styles use VDS free extents aligned to
        /// DefaultPartitionAlignment, copied into an array so that later reads don't query VDS
        /// again.
        /// </summary>
        private IEnumerable<Extent> GetFreeExtents()
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            if (PartitionStyle == PartitionStyle.RAW)
            {
                // Reserves 34 sectors at the start of the disk and 33 at the end. With 512-byte
                // sectors on a 1,000,000,000-byte disk, the extent starts at 17,408 and its size
                // is 1,000,000,000 - 34,304 = 999,965,696.
                long startOffset = BytesPerSector * 34;
                long endOffset = BytesPerSector * 33;

                return new[]
                {
                    new Extent
                    {
                        StartingOffset = startOffset,
                        Size = Size - (startOffset + endOffset)
                    }
                };
            }

            return QueryFreeExtents(DefaultPartitionAlignment)
                .Select(vdsExtent => new Extent { StartingOffset = (long)vdsExtent.ullOffset, Size = (long)vdsExtent.ullSize })
                .ToArray();
        }

        /// <summary>
        /// Returns an empty array for RAW disks and whenever the VDS call or the read throws, so
        /// callers cannot tell a failure apart from a disk with no free space.
        /// </summary>
        internal VDS_DISK_FREE_EXTENT[] QueryFreeExtents(int alignment)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            if (PartitionStyle == PartitionStyle.RAW)
            {
                return Array.Empty<VDS_DISK_FREE_EXTENT>();
            }

            try
            {
                using (ComInterface<IVdsDisk3> disk = VdsObject.QueryInterface<IVdsDisk3>())
                {
                    // VDS returns a native array pointer and an element count; the alignment is
                    // passed as an unsigned byte count.
                    disk.Interface.QueryFreeExtents((uint)alignment, out IntPtr ppDiskFreeExtents, out int pulNumberOfExtents);

                    // The wrapper holds its own copy of the original pointer, so advancing the
                    // local below does not change what it disposes. Every element must be copied
                    // out inside this block.
                    using (new VdsPtr(ppDiskFreeExtents))
                    {
                        VDS_DISK_FREE_EXTENT[] extents = new VDS_DISK_FREE_EXTENT[pulNumberOfExtents];

                        for (int i = 0; i < pulNumberOfExtents; i++)
                        {
                            extents[i] = ppDiskFreeExtents.ReadStruct<VDS_DISK_FREE_EXTENT>();
                            // Steps forward by one struct size to the next element.
                            ppDiskFreeExtents = ppDiskFreeExtents.Add<VDS_DISK_FREE_EXTENT>();
                        }

                        return extents;
                    }
                }
            }
            catch
            {
                return Array.Empty<VDS_DISK_FREE_EXTENT>();
            }
        }

        #endregion Private Methods

        #region Properties

        #region Internal

        /// <summary>
        /// Created in the constructor before the first Update and never replaced.
        /// </summary>
        internal PartitionCollection Partitions { get; }

        IPartitionCollection IDisk.Partitions => Partitions;

        /// <summary>
        /// The native property block is copied into a managed VDS_DISK_PROP2 before both the block
        /// and the COM interface are disposed.
        /// </summary>
        internal VDS_DISK_PROP2 GetProperties()
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            using (ComInterface<IVdsDisk3> disk = VdsObject.QueryInterface<IVdsDisk3>())
            using (VDS_DISK_PROP2_NATIVE structPtr = disk.Interface.GetProperties2())
            {
                return new VDS_DISK_PROP2(structPtr);
            }
        }

        internal Guid OriginalObjectID { get; }

        internal Guid LastKnownObjectID { get; private set; }

        /// <summary>
        /// OriginalObjectID keeps the first id seen, and LastKnownObjectID holds the id before the
        /// most recent change. Assigning an equal value leaves both unchanged.
        /// </summary>
        internal Guid CurrentObjectID
        {
            get => _currentObjectID;
            set
            {
                // VDS has a nasty habit of changing object ids so we track the changes here
                if (value != _currentObjectID)
                {
                    LastKnownObjectID = _currentObjectID;
                    _currentObjectID = value;
                }
            }
        }

        #endregion Internal

        #region Public

        public IDeviceInterface DiskInterface { get; }

        /// <summary>
        /// Replaced as a whole array by the add, remove, arrival and departure methods. A change
        /// reported by Set raises the disk's related-volumes event on the provider.
        /// </summary>
        public IEnumerable<IVolume> RelatedVolumes
        {
            get => _relatedVolumes;
            private set
            {
                if (Set(ref _relatedVolumes, value))
                {
                    StorageProvider.InvokeDiskRelatedVolumesChanged(this);
                }
            }
        }

        /// <summary>
        /// Assigned only by Update, and only while the disk is online.
        /// </summary>
        public IEnumerable<Extent> FreeExtents
        {
            get => _freeExtents;
            private set => Set(ref _freeExtents, value);
        }

        public bool IsTrimEnabled
        {
            get => _isTrimEnabled;
            private set => Set(ref _isTrimEnabled, value);
        }

        public bool IncursSeekPenalty
        {
            get => _incursSeekPenalty;
            private set => Set(ref _incursSeekPenalty, value);
        }

        public bool IsSSD
        {
            get => _isSSD;
            private set => Set(ref _isSSD, value);
        }

        public string Vendor
        {
            get => _vendor;
            private set => Set(ref _vendor, value);
        }

        public string Product
        {
            get => _product;
            private set => Set(ref _product, value);
        }

        public string ProductRevision
        {
            get => _productRevision;
            private set => Set(ref _productRevision, value);
        }

        public string SerialNumber
        {
            get => _serialNumber;
            private set => Set(ref _serialNumber, value);
        }

        public bool IsRemovableMedia
        {
            get => _isRemovableMedia;
            private set => Set(ref _isRemovableMedia, value);
        }

        public bool ContainsSystemResources
        {
            get => _containsSystemResources;
            private set => Set(ref _containsSystemResources, value);
        }

        public long AvailableSize
        {
            get => _availableSize;
            private set => Set(ref _availableSize, value);
        }

        public bool IsDynamic
        {
            get => _isDynamic;
            private set => Set(ref _isDynamic, value);
        }

        public bool IsCurrentlyReadOnly
        {
            get => _isCurrentlyReadOnly;
            set => Set(ref _isCurrentlyReadOnly, value);
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            private set => Set(ref _isReadOnly, value);
        }

        public PartitionStyle PartitionStyle
        {
            get => _partitionStyle;
            private set => Set(ref _partitionStyle, value);
        }

        public string FriendlyName
        {
            get => _friendlyName;
            private set => Set(ref _friendlyName, value);
        }

        public string Name
        {
            get => _name;
            private set => Set(ref _name, value);
        }

        public int BytesPerSector
        {
            get => _bytesPerSector;
            private set => Set(ref _bytesPerSector, value);
        }

        public long Size
        {
            get => _size;
            private set => Set(ref _size, value);
        }

        public MediaType MediaType
        {
            get => _mediaType;
            private set => Set(ref _mediaType, value);
        }

        public DeviceType DeviceType { get; }

        public int DeviceNumber { get; }

        public BusType BusType { get; }

        public string DiskAddress { get; }

        public string FilePath { get; }

        public string LocationPath { get; }

        /// <summary>
        /// IsOnline is recomputed only when Set reports that Status changed.
        /// </summary>
        public DiskStatus Status
        {
            get => _diskStatus;
            private set
            {
                if (Set(ref _diskStatus, value))
                {
                    IsOnline = Status == DiskStatus.Online;
                }
            }
        }

        public bool IsOnline
        {
            get => _isOnline;
            private set => Set(ref _isOnline, value);
        }

        #endregion Public

        #endregion Properties

        #region Private Fields

        private Guid _currentObjectID;

        /// <summary>
        /// Both collections start as empty arrays, so the LINQ in the related-volume methods and
        /// any reader of FreeExtents work before the first update fills them.
        /// </summary>
        private IEnumerable<Extent> _freeExtents = new Extent[0];
        private IEnumerable<IVolume> _relatedVolumes = new IVolume[0];
        /// <summary>
        /// Reported as true until a seek-penalty query succeeds.
        /// </summary>
        private bool _incursSeekPenalty = true;
        private bool _isTrimEnabled;
        private bool _isSSD;
        private string _vendor;
        private string _product;
        private string _productRevision;
        private string _serialNumber;
        private bool _isRemovableMedia;
        private bool _containsSystemResources;
        private long _availableSize;
        private bool _isDynamic;
        private bool _isCurrentlyReadOnly;
        private bool _isReadOnly;
        private PartitionStyle _partitionStyle;
        private string _friendlyName;
        private string _name;
        private int _bytesPerSector;
        private long _size;
        private MediaType _mediaType;
        private DiskStatus _diskStatus;
        private bool _isOnline;

        #endregion Private Fields
    }
}
