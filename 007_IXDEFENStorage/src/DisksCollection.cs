#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXDEFEN.Core;

#endregion

namespace IXDEFEN.Storage
{
    internal class DisksCollection : Disposable, IDisksCollection
    {
        #region Fields

        private readonly StorageProvider _storageProvider;
        private readonly List<Disk> _disks = new List<Disk>();

        #endregion

        #region Constructors

        public DisksCollection(StorageProvider storageProvider)
        {
            _storageProvider = storageProvider;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs on the disk-service queue so disks are not disposed while a handler is using them;
        /// each disk leaves the list before disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _storageProvider.VdsQueue.Invoke(() =>
            {
                while (_disks.Any())
                {
                    var disk = _disks.First();
                    _disks.Remove(disk);
                    disk.Dispose();
                }
            });
        }

        public void Start()
        {
            Populate();
        }

        private void Populate()
        {
            _storageProvider.VdsQueue.Invoke(() =>
            {
                _storageProvider.VdsService.QueryAllDisks(diskObject =>
                {
                    var disk = new Disk(_storageProvider, diskObject);
                    _disks.Add(disk);
                    _storageProvider.InvokeDiskArrived(disk);
                });
            });
        }

        #endregion

        #region IDisksCollection Members

        public IEnumerator<IDisk> GetEnumerator()
        {
            // Copy taken on the queue thread; callers enumerate a snapshot that later changes
            // never affect.
            return _storageProvider.VdsQueue.Invoke(() => _disks.ToList().GetEnumerator());
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Disk Event Handlers

        internal void OnDiskArrived(Guid diskID)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            if (!_storageProvider.VdsService.TryGetObject(diskID, Vds.VDS_OBJECT_TYPE.VDS_OT_DISK, out var d))
                return;

            var disk = new Disk(_storageProvider, d);
            _disks.Add(disk);

            // A new SoftRAID slice can change which disks existing virtual RAID volumes span, so
            // those volumes re-read their related disks before the arrival event goes out.
            if (disk.Partitions.OfType<IGptPartition>().Where(p => p.PartitionType == GptPartitionTypes.SoftRAIDVolumeSlicePartition).Any())
            {
                _storageProvider.Volumes.OnSoftRAIDSliceArrived();
            }

            _storageProvider.InvokeDiskArrived(disk);
        }

        /// <summary>
        /// The disk stays in the list after this; OnDiskDeparted later removes it by the same
        /// LastKnownObjectID, so Dispose must leave that ID readable.
        /// </summary>
        internal void OnPreviewDiskDeparted(Guid diskID)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            if (TryGetForDisposal(diskID, out var disk))
            {
                // Dispose of the disk in advance of departure.
                // This is important for removable disks, so that the File Handle doesn't hang around too long
                // in a removal (and cause problems).
                disk.Dispose();
            }
        }

        /// <summary>
        /// Looks up by LastKnownObjectID only, matching the lookup used by the preview step; the
        /// event is raised after removal and disposal.
        /// </summary>
        internal void OnDiskDeparted(Guid diskID)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            if (!TryGetForDisposal(diskID, out var disk))
                return;

            _disks.Remove(disk);
            disk.Dispose();

            _storageProvider.InvokeDiskDeparted(disk);
        }

        internal void OnDiskModified(Guid diskID)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            if (!TryGet(diskID, out var d))
                return;

            d.OnModified();
            _storageProvider.InvokeDiskModified(d);
        }

        internal bool TryGet(Guid diskID, out Disk disk)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            // SingleOrDefault throws if two disks match the same ID, so one ID must never resolve
            // to more than one entry.
            disk = _disks.Where(d =>
                    ((d.LastKnownObjectID == diskID) // When removing, the Object ID gets set to nil - and we store the previous value in LastKnownObjectID
                        || d.OriginalObjectID.Equals(diskID)
                        || d.CurrentObjectID.Equals(diskID))
                    )
                .SingleOrDefault();
            return disk != null;
        }

        internal bool TryGetForDisposal(Guid diskID, out Disk disk)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();
            disk = _disks.Where(d => d.LastKnownObjectID.Equals(diskID)).FirstOrDefault();
            return disk != null;
        }

        internal void OnPartitionArrived(Guid diskID, long startingOffset)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            if (!TryGet(diskID, out var disk))
                return;

            var partition = disk.OnPartitionArrived(startingOffset);
            _storageProvider.InvokePartitionArrived(partition);
        }

        /// <summary>
        /// Silently ignored when the disk is unknown; the partition returned by the disk is passed
        /// on as is.
        /// </summary>
        internal void OnPartitionModified(Guid diskID, long startingOffset)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            if (!TryGet(diskID, out var disk))
                return;

            var partition = disk.OnPartitionModified(startingOffset);
            _storageProvider.InvokePartitionModified(partition);
        }

        internal void OnPartitionDeparted(Guid diskID, long startingOffset)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();
            if (!TryGet(diskID, out var disk))
                return;

            var partition = disk.OnPartitionDeparted(startingOffset);
            // The disk may not know a partition at that offset, so only a found one raises
            // departed.
            if (partition != null)
                _storageProvider.InvokePartitionDeparted(partition);
        }

        /// <summary>
        /// Every disk is told; each one decides whether the volume touches it.
        /// </summary>
        internal void OnVolumeArrived(IVolume volume)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            // New volume arrived, and this is the easiest way to find out exactly which disk(s) are involved
            foreach (var disk in _disks)
                disk.OnVolumeArrived(volume);
        }

        internal void OnVolumeDeparted(IVolume volume)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            // Volume departed, and this is the easiest way to find out exactly which disk(s) are involved
            foreach (var disk in _disks)
                disk.OnVolumeDeparted(volume);
        }

        internal void Refresh()
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            // This gets called if a Mount is removed/added, because we don't get a callback that notifies us properly
            // in this case; we need to poll for these.
            var previousDisks = new List<Disk>(_disks);
            _disks.Clear();

            // Rebuild: matched disks keep their existing instance and leave previousDisks;
            // unmatched ones are new and raise arrived; leftovers are departures.
            _storageProvider.VdsService.QueryAllDisks(diskObject =>
            {
                var foundDisk = new Disk(_storageProvider, diskObject);

                // Yes, comparing with object IDs (and no LastKnownObjectID) is what we want here.
                var existingDisk = previousDisks.FirstOrDefault(
                    d => (d.OriginalObjectID == foundDisk.OriginalObjectID) || (d.CurrentObjectID == foundDisk.OriginalObjectID));
                // Modified and related-volumes-changed are both raised, since mount changes can
                // alter either without a separate callback.
                if (existingDisk != null)
                {
                    _disks.Add(existingDisk);
                    previousDisks.Remove(existingDisk);

                    // Fire modified events, since these things get changed on refreshes
                    existingDisk.InvalidateCachedProperties();

                    _storageProvider.InvokeDiskModified(existingDisk);
                    _storageProvider.InvokeDiskRelatedVolumesChanged(existingDisk);

                    // Dispose of the disk we found, since it's not being used
                    foundDisk.Dispose();
                    return;
                }

                _disks.Add(foundDisk);
                _storageProvider.InvokeDiskArrived(foundDisk);
            });

            // Now any remaining disks in previousDisks have departed.
            previousDisks.ForEach(disk =>
                {
                    _storageProvider.InvokeDiskDeparted(disk);
                    disk.Dispose();
                }
            );
            previousDisks.Clear();
        }

        #endregion
    }
}
