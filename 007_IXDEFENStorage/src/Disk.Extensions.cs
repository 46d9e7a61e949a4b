/*
 * Adds the operations and change handlers of a Disk that work through VDS COM interfaces or device
 * I/O. Each public method queues its work on StorageProvider.VdsQueue and returns the resulting
 * task. The internal helpers and On… handlers instead check that they already run on that queue,
 * so every VDS call and every change to RelatedVolumes happens there. Flag, online, eject and
 * media calls query an interface from VdsObject, while CleanAsync and InitializeAsync address the
 * disk by CurrentObjectID. The On… handlers keep RelatedVolumes and the partition collection in
 * step with arrivals and departures passed in by the provider.
 */
using IXDEFEN.NativeIO;
using IXDEFEN.Storage.Com;
using IXDEFEN.Storage.Vds;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IXDEFEN.Storage
{
    internal partial class Disk
        : IDisk
    {
        #region Public Methods

        /// <summary>
        /// Identity and equality follow the underlying device interface, not the VDS object id,
        /// which can change. Without an interface, identity is the object itself.
        /// </summary>
        public override int GetHashCode() => DiskInterface?.GetHashCode() ?? base.GetHashCode();

        /// <summary>
        /// When obj is not a Disk, the cast gives null and DiskInterface.Equals is called with
        /// null.
        /// </summary>
        public override bool Equals(object obj) => DiskInterface != null ? DiskInterface.Equals((obj as Disk)?.DiskInterface) : base.Equals(obj);

        public override string ToString() => $"Disk {DeviceNumber}: {FriendlyName} ({DeviceType})";

        /// <summary>
        /// Must already run on the VDS queue, so public callers reach it only from inside
        /// InvokeAsync. The IVdsDisk interface is released as soon as the call returns.
        /// </summary>
        internal void SetFlags(VDS_DISK_FLAG flags)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            using (ComInterface<IVdsDisk> disk = VdsObject.QueryInterface<IVdsDisk>())
            {
                disk.Interface.SetFlags(flags);
            }
        }

        /// <summary>
        /// Counterpart of SetFlags with the same queue precondition; the flags passed in are
        /// cleared.
        /// </summary>
        internal void ClearFlags(VDS_DISK_FLAG flags)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            using (ComInterface<IVdsDisk> disk = VdsObject.QueryInterface<IVdsDisk>())
            {
                disk.Interface.ClearFlags(flags);
            }
        }

        /// <summary>
        /// Changes only the VDS read-only flag. The cached IsReadOnly is not refreshed here and
        /// changes only when a later Update runs.
        /// </summary>
        public Task SetReadOnlyAsync(bool readOnly)
        {
            return StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                if (readOnly)
                {
                    SetFlags(VDS_DISK_FLAG.VDS_DF_READ_ONLY);
                }
                else
                {
                    ClearFlags(VDS_DISK_FLAG.VDS_DF_READ_ONLY);
                }
            });
        }

        /// <summary>
        /// IVdsDiskOnline is queried from VdsObject inside the queued call and released before the
        /// delegate returns.
        /// </summary>
        public Task SetOnlineAsync(bool online)
        {
            return StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                using (ComInterface<IVdsDiskOnline> diskOnline = VdsObject.QueryInterface<IVdsDiskOnline>())
                {
                    if (online)
                    {
                        diskOnline.Interface.Online();
                    }
                    else
                    {
                        diskOnline.Interface.Offline();
                    }
                }
            });
        }

        /// <summary>
        /// Fetches a fresh COM object by CurrentObjectID rather than using VdsObject, because VDS
        /// object ids can change (see CurrentObjectID). force is passed as both the force and
        /// force-OEM arguments of IVdsAdvancedDisk.Clean, and the last argument asks for a quick
        /// clean rather than a full one.
        /// </summary>
        public Task CleanAsync(bool force)
        {
            return StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                using (ComObject diskObject = StorageProvider.VdsService.GetObject(CurrentObjectID, VDS_OBJECT_TYPE.VDS_OT_DISK))
                using (ComInterface<IVdsAdvancedDisk> disk = diskObject.QueryInterface<IVdsAdvancedDisk>())
                {
                    // The delegate returns the task that VdsAsync.Wrap builds from the queue and
                    // the VDS async object that Clean hands back.
                    return VdsAsync.Wrap(StorageProvider.VdsQueue, disk.Interface.Clean(force, force, false)).AsTask();
                }
            });
        }

        public Task EjectRemovableMediaAsync()
        {
            return StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                using (ComInterface<IVdsRemovable> removable = VdsObject.QueryInterface<IVdsRemovable>())
                {
                    removable.Interface.Eject();
                }
            });
        }

        /// <summary>
        /// Asks VDS to query the media again; cached properties change only when a later OnModified
        /// or Update runs.
        /// </summary>
        public Task RequeryRemovableMediaAsync()
        {
            return StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                using (ComInterface<IVdsRemovable> removable = VdsObject.QueryInterface<IVdsRemovable>())
                {
                    removable.Interface.QueryMedia();
                }
            });
        }

        /// <summary>
        /// The result reports whether the device I/O control call succeeded. The device is opened
        /// for write on every call and closed afterwards, and length is cast to ulong for the trim
        /// range.
        /// </summary>
        public Task<bool> TryTrimAsync(long startingOffset, long length)
        {
            return StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                Native.DEVICE_MANAGE_DATA_SET_ATTRIBUTES_TRIM_1 trimStruct = new Native.DEVICE_MANAGE_DATA_SET_ATTRIBUTES_TRIM_1(startingOffset, (ulong)length);

                using (var diskFile = NativeIO.NativeFile.OpenDevice(FilePath, NativeIO.NativeFile.DeviceAccessFlags.Write))
                {
                    return diskFile.TryDeviceIoControl(Native.IOCTL_STORAGE.MANAGE_DATA_SET_ATTRIBUTES, trimStruct);
                }
            });
        }

        /// <summary>
        /// Uses the basic-disk provider to create a new pack and add this disk to it with the
        /// requested partition style. The false argument adds the disk as a regular member, not as
        /// a hot spare.
        /// </summary>
        public Task InitializeAsync(PartitionStyle partitionStyle)
        {
            return StorageProvider.VdsQueue.InvokeAsync(() =>
            {
                StorageProvider.VdsService.FindProviderForBasicDisks(provider =>
                {
                    using (ComObject createPackObject = ComObject.Wrap(provider.Interface.CreatePack()))
                    using (ComInterface<IVdsPack> pack = createPackObject.QueryInterface<IVdsPack>())
                    {
                        pack.Interface.AddDisk(CurrentObjectID, partitionStyle, false);
                    }
                });

                // Reloads the cached properties so that PartitionStyle, free extents and
                // partitions reflect the initialization before the task completes.
                Update();
            });
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// Distinct ignores a volume that is already listed. The list is then sorted by each
        /// volume's first mount point, and volumes with no mount points sort by an empty key.
        /// </summary>
        internal void AddRelatedVolume(Volume volume)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // Assigning through the RelatedVolumes setter raises the related-volumes event
            // whenever Set reports a change.
            RelatedVolumes = RelatedVolumes.Concat(new[] { volume }).Distinct().OrderBy(v => v.MountPoints?.FirstOrDefault() ?? string.Empty).ToArray();
        }

        internal void RemoveRelatedVolume(Volume volume)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // Except removes every entry equal to the volume and also drops any duplicates among
            // the remaining entries.
            RelatedVolumes = RelatedVolumes.Except(new[] { volume }).ToArray();
        }

        /// <summary>
        /// Order matters: properties are reloaded before the modified event is raised, so handlers
        /// read current values. For removable media, the first related volume also gets modified
        /// and file-system-modified calls.
        /// </summary>
        internal void OnModified()
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            Update();
            StorageProvider.InvokeDiskModified(this);

            if (IsRemovableMedia)
            {
                if (RelatedVolumes.FirstOrDefault() is Volume volume)
                {
                    volume.OnModified();
                    volume.OnFileSystemModifed();
                }
            }
        }

        internal void OnVolumeDeparted(IVolume volume)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // Skips the reassignment, and so the setter, when the volume is not listed.
            if (RelatedVolumes.Contains(volume))
            {
                RelatedVolumes = RelatedVolumes.Except(new[] { volume }).ToArray();
            }
        }

        internal void OnVolumeArrived(IVolume volume)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // A volume is added only if it lists this disk among its RelatedDisks and is not
            // already present. The list is then re-sorted by first mount point, as in
            // AddRelatedVolume.
            if (volume.RelatedDisks.Contains(this))
            {
                if (!RelatedVolumes.Contains(volume))
                {
                    RelatedVolumes = RelatedVolumes.Concat(new[] { volume }).OrderBy(v => v.MountPoints?.FirstOrDefault() ?? string.Empty).ToArray();
                }
            }
        }

        internal void OnPartitionArrived(long startingOffset)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // Partitions are identified by starting offset; the collection performs the actual
            // add.
            Partitions.OnPartitionArrived(startingOffset);
        }

        internal void OnPartitionDeparted(long startingOffset)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // The collection removes the partition with this starting offset.
            Partitions.OnPartitionDeparted(startingOffset);
        }

        #endregion Internal Methods
    }
}
