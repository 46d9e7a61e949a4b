/*
 * Keeps the provider's disk list in step with VDS. Refresh re-enumerates every disk, and the On*
 * methods apply single disk, partition and volume notifications that StorageProvider routes here.
 * Each method first checks that it runs on the VDS queue, so the list is only read and changed
 * from that one thread. Changes in membership go through Merge, Add and Remove with the provider's
 * DiskArrived and DiskDeparted invokers. Those invokers post the public events to the original
 * queue.
 */
using IXDEFEN.Storage.Com;
using IXDEFEN.Storage.Core;
using IXDEFEN.Storage.Native;
using IXDEFEN.Storage.Vds;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXDEFEN.Storage
{
  internal class DiskCollection:StorageObjectCollection<IDisk>,IDiskCollection
  {
    public DiskCollection(StorageProvider storageProvider)
        : base(storageProvider)
    { }

    /// <summary>
    /// Builds a fresh Disk for each object VDS reports and hands the whole set to Merge along with
    /// the arrived and departed invokers.
    /// </summary>
    public void Refresh()
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      var currentDisks = new List<IDisk>();
      StorageProvider.VdsService.QueryAllDisks(diskObject =>
      {
        var disk = new Disk(StorageProvider, diskObject);
        currentDisks.Add(disk);
      });
      Merge(currentDisks, StorageProvider.InvokeDiskArrived, StorageProvider.InvokeDiskDeparted);
    }

    /// <summary>
    /// Matches the original, last known or current object ID, so a disk whose VDS ID has changed is
    /// still found. The first match wins, and disk is null when nothing matches.
    /// </summary>
    internal bool TryGet(Guid diskID, out Disk disk)
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      disk =
        InternalList.Cast<Disk>()
        .Where(d => d.OriginalObjectID == diskID || d.LastKnownObjectID == diskID || d.CurrentObjectID == diskID)
        .FirstOrDefault();
      return disk != null;
    }

    internal bool TryGetFromDiskNumber(int diskNumber, out Disk disk)
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      disk =
        InternalList.Cast<Disk>()
        .Where(d => d.DeviceNumber == diskNumber)
        .FirstOrDefault();
      return disk != null;
    }

    internal void OnDiskArrived(Guid diskID)
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      // If VDS can no longer return the object, the notification is dropped.
      if(!StorageProvider.VdsService.TryGetObject(diskID, VDS_OBJECT_TYPE.VDS_OT_DISK, out var diskObject))
      {
        return;
      }
      var disk = new Disk(StorageProvider, diskObject);
      // A disk carrying a SoftRAID volume slice partition tells the volume collection before the
      // disk joins this list.
      if(disk.Partitions.InternalList.OfType<IGptPartition>().Where(p => p.PartitionType == GptPartitionTypes.SoftRAIDVolumeSlicePartition).Any())
      {
        StorageProvider.Volumes.OnSoftRAIDSliceArrived();
      }
      // A listed disk equal to the new one is removed, raising DiskDeparted, before the new one is
      // added, so a reappearing disk replaces its old entry rather than being listed twice.
      var previousDisk = InternalList.Where(d => d.Equals(disk)).FirstOrDefault();
      if(previousDisk!=null)
      {
        Remove(previousDisk, StorageProvider.InvokeDiskDeparted);
      }
      Add(disk, StorageProvider.InvokeDiskArrived);

    }

    internal void OnDiskDeparted(Guid diskID)
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      if(!TryGet(diskID, out var disk))
      {
        return;
      }
      // Remove disposes the disk and raises DiskDeparted.
      Remove(disk, StorageProvider.InvokeDiskDeparted);
    }

    internal void OnDiskModified(Guid diskID)
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      if(!TryGet(diskID, out var disk))
      {
        return;
      }
      disk.OnModified();
    }

    /// <summary>
    /// Every listed disk hears about the volume, whichever disks the volume lies on.
    /// </summary>
    internal void OnVolumeDeparted(Volume volume)
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      foreach(Disk disk in InternalList)
      {
        disk.OnVolumeDeparted(volume);
      }
    }

    internal void OnVolumeArrived(IVolume volume)
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      foreach(Disk disk in InternalList)
      {
        disk.OnVolumeArrived(volume);
      }
    }

    /// <summary>
    /// Partition notifications for a disk not in the list are ignored.
    /// </summary>
    internal void OnPartitionArrived(Guid diskID, long startingOffset)
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      if(!TryGet(diskID, out var disk))
      {
        return;
      }
      disk.OnPartitionArrived(startingOffset);
    }

    internal void OnPartitionDeparted(Guid diskID, long startingOffset)
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      if(!TryGet(diskID, out var disk))
      {
        return;
      }
      disk.OnPartitionDeparted(startingOffset);
    }

    internal void OnPartitionModified(Guid diskID, long startingOffset)
    {
      StorageProvider.VdsQueue.VerifyIsInQueue();
      if(!TryGet(diskID, out var disk))
      {
        return;
      }
      disk.Partitions.OnPartitionModified(startingOffset);
    }
  }
}
