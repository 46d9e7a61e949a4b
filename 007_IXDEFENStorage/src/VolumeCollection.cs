/*
 * Tracks the volumes known to the VDS service and turns VDS notifications, identified by volume
 * GUID, into updates of the matching Volume and StorageProvider events. Refresh rebuilds the full
 * list. Arrival and departure add or remove a single volume and keep the disk collection and each
 * related disk in step. Other notifications look the volume up and are dropped when it is not
 * found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXDEFEN.Storage.Com;
using IXDEFEN.Storage.Core;
using IXDEFEN.Storage.Helpers;
using IXDEFEN.Storage.Vds;



namespace IXDEFEN.Storage
{
    internal class VolumeCollection : StorageObjectCollection<IVolume>, IVolumeCollection
    {
        public VolumeCollection(StorageProvider storageProvider) : base(storageProvider)
        {
        }



        public void Refresh()
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            var currentVolumes = new List<IVolume>();
            // A new Volume object is created for every volume VDS lists, and Merge then compares
            // them with the current list.
            StorageProvider.VdsService.QueryAllVolumes(volumeObject =>
            {
                var volume = new Volume(StorageProvider, volumeObject);
                currentVolumes.Add(volume);
            });

            Merge(currentVolumes,
                  StorageProvider.InvokeVolumeArrived,
                  StorageProvider.InvokeVolumeDeparted);
        }

        internal bool TryGet(Guid volumeID, out Volume volume)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            volume = InternalList.Cast<Volume>()
                                 .Where(v => v.OriginalObjectID == volumeID || v.CurrentObjectID == volumeID)
                                 .FirstOrDefault();
            return volume != null;
        }

        internal void OnDriveLetterAssigned(Guid volumeID)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            if (TryGet(volumeID, out var volume))
            {
                // The volume's handler is queued rather than run inline, and the returned task is
                // not awaited.
                StorageProvider.VdsQueue.InvokeAsync(() =>
                {
                    volume.OnDriveLetterAssigned();
                });
            }
        }

        internal void OnFileSystemModifed(Guid volumeID)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();
            if (!TryGet(volumeID, out var volume))
            {
                return;
            }

            // The event is raised before the volume handles the change itself;
            // OnMountPointsChanged keeps the same order.
            StorageProvider.InvokeVolumeFileSystemModified(volume);
            volume.OnFileSystemModifed();
        }

        internal void OnMountPointsChanged(Guid volumeID)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            if (!TryGet(volumeID, out var volume))
            {
                return;
            }

            StorageProvider.InvokeVolumeMountPointsChanged(volume);
            volume.OnMountPointsChanged();
        }

        // We don't get arrival notifications for volumes related to a virtual RAID disk's underlying slice drives.
        internal void OnSoftRAIDSliceArrived()
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // Picks volumes that have any related disk which is a virtual RAID disk; ToList copies
            // the matches so the refreshes below do not run while InternalList is being
            // enumerated.
            var virtualRaidVolumes = InternalList.Cast<Volume>()
                                                 .Where(v => v.RelatedDisks.Any(d => SoftRaidHelper.IsVirtualRAIDDisk(d.DiskInterface)))
                                                 .ToList();

            foreach (var virtualRaidVolume in virtualRaidVolumes)
            {
                virtualRaidVolume.RefreshRelatedPartitionsAndDisks();
            }
        }

        internal void OnVolumeArrived(Guid volumeID)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // IDs that VDS cannot resolve as a volume object are ignored.
            if (!StorageProvider.VdsService.TryGetObject(volumeID, VDS_OBJECT_TYPE.VDS_OT_VOLUME, out var volumeObject))
            {
                return;
            }

            var volume = new Volume(StorageProvider, volumeObject);
            Add(volume, StorageProvider.InvokeVolumeArrived);

            // The disks are told only after the volume is added and its arrival event raised.
            StorageProvider.Disks.OnVolumeArrived(volume);
        }

        internal void OnVolumeDeparted(Guid volumeID)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            if (!TryGet(volumeID, out var volume))
            {
                return;
            }

            // The volume is removed and announced first, then related disks are detached, and
            // Dispose comes last so RelatedDisks can still be read in the loop.
            Remove(volume, StorageProvider.InvokeVolumeDeparted);

            StorageProvider.Disks.OnVolumeDeparted(volume);
            foreach (Disk disk in volume.RelatedDisks)
            {
                disk.RemoveRelatedVolume(volume);
            }

            volume.Dispose();
        }

        internal void OnVolumeModified(Guid volumeID)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            if (!TryGet(volumeID, out var volume))
            {
                return;
            }

            volume.OnModified();
        }
    }
}
