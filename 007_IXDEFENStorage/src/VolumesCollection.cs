/*
 * Keeps the list of Volume objects that wrap volume objects from the VDS service, and exposes them
 * as an IVolumesCollection. Start fills the list and raises VolumeArrived for each volume. The
 * internal handlers then apply VDS change notifications and raise the StorageProvider events that
 * match them. Refresh re-queries all volumes and reconciles the result against the current list.
 * The list lives on the VdsQueue thread: public entry points marshal onto it, and most internal
 * handlers assert that they already run there.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXDEFEN.Core;

#endregion

namespace IXDEFEN.Storage
{
    internal class VolumesCollection : Disposable, IVolumesCollection
    {
        #region Fields

        private readonly StorageProvider _storageProvider;
        private readonly List<Volume> _volumes = new List<Volume>();

        #endregion

        #region Constructors

        public VolumesCollection(StorageProvider storageProvider)
        {
            _storageProvider = storageProvider;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disposal is marshalled onto the queue so the list is not changed while a handler is
        /// using it; each volume leaves the list before it is disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _storageProvider.VdsQueue.Invoke(() =>
            {
                while (_volumes.Any())
                {
                    var volume = _volumes.First();
                    _volumes.Remove(volume);
                    volume.Dispose();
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
                _storageProvider.VdsService.QueryAllVolumes(volumeObject =>
                {
                    var volume = new Volume(_storageProvider, volumeObject);
                    _volumes.Add(volume);

                    _storageProvider.InvokeVolumeArrived(volume);
                });
            });
        }

        #endregion

        #region IVolumesCollection Members

        public IEnumerator<IVolume> GetEnumerator()
        {
            // Returns an enumerator over a copy made on the queue, so callers on other threads can
            // enumerate while the queue keeps changing the live list.
            return _storageProvider.VdsQueue.Invoke(() => _volumes.ToList().GetEnumerator());
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Unlike Populate, this raises no VolumeArrived event; it returns the new volume, or null
        /// when the VDS lookup for that ID fails, and leaves notification to the caller.
        /// </summary>
        internal IVolume OnVolumeArrived(Guid volumeID)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            if (!_storageProvider.VdsService.TryGetObject(volumeID, Vds.VDS_OBJECT_TYPE.VDS_OT_VOLUME, out var v))
                return null;

            var volume = new Volume(_storageProvider, v);
            _volumes.Add(volume);
            return volume;
        }

        internal bool TryGet(Guid volumeID, out Volume volume)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            // A volume matches on either its original or its current object ID, and the first
            // match wins.
            volume = _volumes.Where(v => v.OriginalObjectID.Equals(volumeID) || v.CurrentObjectID.Equals(volumeID)).FirstOrDefault();
            return volume != null;
        }

        private bool IsVirtualRAIDDisk(IDisk disk)
        {
            // Matches any hardware ID of the disk's device that contains either marker text as a
            // substring.
            return disk.DiskInterface.Device.HardwareIDs.Any(h => h.Contains("SoftRAID") || h.Contains("ApplRAID"));
        }

        internal void OnSoftRAIDSliceArrived()
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            // The matching volumes are copied into a list first, so the refresh calls do not run
            // inside the Where query over _volumes.
            var volumes = _volumes.Where(v => v.RelatedDisks.Any(d => IsVirtualRAIDDisk(d))).ToList();
            volumes.ForEach(v => v.RefreshRelatedDisks());
        }

        internal IVolume OnVolumeDeparted(Guid volumeID)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            if (!TryGet(volumeID, out var volume))
                return null;

            // The volume is removed and disposed, but still returned, so the caller can report
            // which volume left.
            _volumes.Remove(volume);
            volume.Dispose();

            return volume;
        }

        internal void OnVolumeModified(Guid volumeID)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            if (!TryGet(volumeID, out var volume))
                return;

            volume.OnModified();
            _storageProvider.InvokeVolumeModified(volume);
        }

        internal void OnMountPointsChanged(Guid volumeID)
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            if (!TryGet(volumeID, out var volume))
                return;

            volume.OnMountPointsChanged();
            _storageProvider.InvokeVolumeMountPointsChanged(volume);
        }

        internal void OnFileSystemModifed(Guid volumeID)
        {
            if (!TryGet(volumeID, out var volume))
                return;

            volume.OnFileSystemModifed();
            _storageProvider.InvokeVolumeFileSystemModified(volume);
        }

        internal void OnDriveLetterAssigned(Guid volumeID)
        {
            if (TryGet(volumeID, out var volume))
            {
                volume.OnDriveLetterAssigned();
                _storageProvider.InvokeVolumeMountPointsChanged(volume);
            }
        }

        /// <summary>
        /// Reconciles by identity. For example, if the list holds A and B and the query yields A
        /// and C, then A is kept with modified events, C is added with an arrived event, and B ends
        /// up departed.
        /// </summary>
        internal void Refresh()
        {
            _storageProvider.VdsQueue.AssertIsInQueue();

            var previousVolumes = new List<Volume>(_volumes);
            _volumes.Clear();

            _storageProvider.VdsService.QueryAllVolumes(volumeObject =>
            {
                var foundVolume = new Volume(_storageProvider, volumeObject);

                // Yes, comparing with object IDs (and no LastKnownObjectID) is what we want here.
                var existingVoume = previousVolumes.FirstOrDefault(
                    v => (v.OriginalObjectID == foundVolume.OriginalObjectID) || (v.CurrentObjectID == foundVolume.OriginalObjectID));
                // Reusing the existing instance keeps the object that listeners already hold; the
                // freshly built duplicate is only used for the ID comparison.
                if (existingVoume != null)
                {
                    _volumes.Add(existingVoume);
                    previousVolumes.Remove(existingVoume);

                    // Fire modified events, since these things get changed on refreshes
                    existingVoume.InvalidateCachedProperties();

                    _storageProvider.InvokeVolumeModified(existingVoume);
                    _storageProvider.InvokeVolumeFileSystemModified(existingVoume);
                    _storageProvider.InvokeVolumeMountPointsChanged(existingVoume);

                    // Dispose of the volume we found, since it's not being used
                    foundVolume.Dispose();
                    return;
                }

                _volumes.Add(foundVolume);
                _storageProvider.InvokeVolumeArrived(foundVolume);
            });

            // Now any remaining volumes in previousVolumes have departed.
            previousVolumes.ForEach(volume =>
                {
                    // The departed event fires before disposal, so handlers still see a live
                    // volume; this is the reverse of OnVolumeDeparted, which disposes first.
                    _storageProvider.InvokeVolumeDeparted(volume);
                    volume.Dispose();
                }
            );
            previousVolumes.Clear();
        }

        #endregion
    }
}
