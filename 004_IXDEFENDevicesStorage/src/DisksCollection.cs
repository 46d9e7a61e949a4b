/*
 * Keeps the list of Disk objects for the disk interface class. It fills the list lazily on first
 * enumeration and keeps it in step with device arrivals, departures and full rescans. All list
 * changes happen under one lock. Disks are disposed when removed and started when added. Provider
 * events are raised only after the lock is released.
 */
using IXDEFEN.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXDEFEN.Devices.Storage
{
	internal class DisksCollection : IDisksCollection
	{
		private readonly StorageProvider _storageProvider;
		private bool _isPopulated;
		private object _lock = new object();
		private List<Disk> _disks = new List<Disk>();

		public DisksCollection(StorageProvider storageProvider)
		{
			_storageProvider = storageProvider;
		}

		public IEnumerator<IDisk> GetEnumerator()
		{
			lock (_lock)
			{
				EnsurePopulated();
				// Returns an enumerator over a copy, so later list changes do not affect an
				// enumeration already in progress.
				return _disks.ToList().GetEnumerator();
			}
		}

		private void EnsurePopulated()
		{
			lock (_lock)
			{
				if (!_isPopulated)
				{
					// The flag is set before the scan, so a scan that throws is not retried by
					// later enumerations. The first population raises no events, and the nested
					// lock in Refresh is allowed because Monitor locks are reentrant.
					_isPopulated = true;
					Refresh(false);
				}
			}
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		internal void Refresh(bool sendNotifications)
		{
			// The current interface list is fetched before the lock is taken.
			var newDiskInterfaces = _storageProvider.DeviceProvider.DeviceInterfaces.GetMembersOfClass(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK).ToArray();
			IEnumerable<Disk> retainedDisks;
			IEnumerable<Disk> disksToBeRemoved;
			IEnumerable<Disk> disksToBeAdded;
			lock (_lock)
			{
				disksToBeRemoved = _disks
					.Where(d => !newDiskInterfaces.Contains(d.DeviceInterface))
					.ToList();
				_disks.RemoveRange(disksToBeRemoved);
				disksToBeRemoved.ForEach(d =>
				{
					d.Dispose();
				});
				retainedDisks = _disks.ToList();
				retainedDisks.ForEach(d => d.InvalidateCachedProperties(sendNotifications));
				// New interfaces whose Disk constructor throws are silently left out, and a later
				// Refresh tries them again.
				disksToBeAdded =
					newDiskInterfaces
					.Where(di => !retainedDisks.Any(rd => rd.DeviceInterface.Equals(di)))
					.Select(di =>
					{
						try
						{
							return new Disk(_storageProvider, di);
						}
						catch
						{
							return null;
						}
					})
					.Where(d => d != null)
					.ToList();
				_disks.AddRange(disksToBeAdded);
				disksToBeAdded.ForEach(d => d.Start());
			}

			if (sendNotifications)
			{
				disksToBeRemoved.ForEach(d => _storageProvider.InvokeDiskDeparted(d));
				disksToBeAdded.ForEach(d => _storageProvider.InvokeDiskArrived(d));
			}
		}

		internal void OnDiskDeparted(IDeviceInterface diskInterface)
		{
			Disk diskToBeRemoved;
			lock (_lock)
			{
				diskToBeRemoved = _disks.Where(d => d.DeviceInterface.Equals(diskInterface)).FirstOrDefault();
				if (diskToBeRemoved != null)
				{
					_disks.Remove(diskToBeRemoved);
					diskToBeRemoved.Dispose();
				}
			}

			if (diskToBeRemoved != null)
			{
				_storageProvider.InvokeDiskDeparted(diskToBeRemoved);
			}
		}

		internal void OnDiskArrived(IDeviceInterface diskInterface)
		{
			Disk diskToBeAdded = null;
			lock (_lock)
			{
				// A repeated arrival for an interface already in the list is ignored. A
				// constructor exception here propagates to the caller.
				if (!_disks.Any(d => d.DeviceInterface.Equals(diskInterface)))
				{
					diskToBeAdded = new Disk(_storageProvider, diskInterface);
					_disks.Add(diskToBeAdded);
					diskToBeAdded.Start();
				}
			}

			if (diskToBeAdded != null)
			{
				_storageProvider.InvokeDiskArrived(diskToBeAdded);
			}
		}
	}
}
