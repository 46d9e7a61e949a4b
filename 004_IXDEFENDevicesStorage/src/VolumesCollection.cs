using IXDEFEN.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace IXDEFEN.Devices.Storage
{
	/// <summary>
	/// Thread-safe list of volumes, filled lazily on first enumeration and kept in step with
	/// device interface events, like DisksCollection.
	/// </summary>
	internal class VolumesCollection : IVolumesCollection
	{
		private readonly StorageProvider _storageProvider;
		private bool _isPopulated;
		private readonly object _lock = new object();
		private readonly List<Volume> _volumes = new List<Volume>();

		public VolumesCollection(StorageProvider storageProvider)
		{
			_storageProvider = storageProvider;
		}

		public IEnumerator<IVolume> GetEnumerator()
		{
			lock (_lock)
			{
				// The flag is set first and the list is filled without notifications. Refresh
				// takes the same lock again, which Monitor allows on this thread.
				if (!_isPopulated)
				{
					_isPopulated = true;
					Refresh(false);
				}

				// Returns a copy, so callers can iterate while events change the list.
				return _volumes.ToList().GetEnumerator();
			}
		}

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		internal void Refresh(bool sendNotifications)
		{
			// Read before taking the lock. The comparison below works against this snapshot.
			var volumeInterfaces = _storageProvider.DeviceProvider.DeviceInterfaces.GetMembersOfClass(DeviceInterfaceClasses.GUID_DEVINTERFACE_VOLUME).ToArray();
			List<Volume> departed;
			List<Volume> arrived;
			lock (_lock)
			{
				departed = _volumes.Where(v => !volumeInterfaces.Contains(v.DeviceInterface)).ToList();
				_volumes.RemoveRange(departed);
				// Disposed before the departure events run, so handlers receive already disposed
				// volumes.
				departed.ForEach(v => v.Dispose());

				arrived = volumeInterfaces
					.Where(vi => !_volumes.Any(v => v.DeviceInterface.Equals(vi)))
					.Select(vi => new Volume(_storageProvider, vi))
					.ToList();
				_volumes.AddRange(arrived);
				arrived.ForEach(v => v.Start());
			}

			// Events run outside the lock, after the list already holds the new state.
			if (sendNotifications)
			{
				departed.ForEach(v => _storageProvider.InvokeVolumeDeparted(v));
				arrived.ForEach(v => _storageProvider.InvokeVolumeArrived(v));
			}
		}

		internal void OnVolumeDeparted(IDeviceInterface volumeInterface)
		{
			Volume departed;
			lock (_lock)
			{
				departed = _volumes.FirstOrDefault(v => v.DeviceInterface.Equals(volumeInterface));
				// An unknown interface is ignored, and no event is raised for it.
				if (departed != null)
				{
					_volumes.Remove(departed);
					departed.Dispose();
				}
			}

			if (departed != null)
			{
				_storageProvider.InvokeVolumeDeparted(departed);
			}
		}

		internal void OnVolumeArrived(IDeviceInterface volumeInterface)
		{
			Volume arrived = null;
			lock (_lock)
			{
				// Skips duplicates, since arrival can also be seen by a refresh.
				if (!_volumes.Any(v => v.DeviceInterface.Equals(volumeInterface)))
				{
					arrived = new Volume(_storageProvider, volumeInterface);
					_volumes.Add(arrived);
					arrived.Start();
				}
			}

			if (arrived != null)
			{
				_storageProvider.InvokeVolumeArrived(arrived);
			}
		}
	}
}
