/*
 * Entry point that owns the disk and volume collections and two device-interface event sources,
 * one for the disk class and one for the volume class. Arrivals and departures from those sources
 * are forwarded to the matching collection. The collection updates itself and then calls the
 * Invoke methods here, which raise the public events. Nothing is received until Start is called.
 * Refresh forces a full rescan of both collections and raises events for every change it finds.
 */
using IXDEFEN.Core;
using System;

namespace IXDEFEN.Devices.Storage
{
	public class StorageProvider : Disposable, IStorageProvider
	{
		private readonly IDeviceInterfaceEventsSource _diskInterfaceEvents;
		private readonly IDeviceInterfaceEventsSource _volumeInterfaceEvents;

		public StorageProvider(IDeviceProvider deviceProvider)
		{
			DeviceProvider = deviceProvider;
			// The collections are created first, because the handlers attached below forward
			// straight to them.
			Disks = new DisksCollection(this);
			Volumes = new VolumesCollection(this);
			// Handlers are attached here, but events only flow once Start starts each source.
			_diskInterfaceEvents = deviceProvider.CreateDeviceInterfaceEventsSource(DeviceInterfaceClasses.GUID_DEVINTERFACE_DISK);
			_diskInterfaceEvents.DeviceInterfaceArrived += (sender, e) =>
			{
				OnDiskInterfaceArrived(e.DeviceInterface);
			};
			_diskInterfaceEvents.DeviceInterfaceDeparted += (sender, e) =>
			{
				OnDiskInterfaceDeparted(e.DeviceInterface);
			};
			_volumeInterfaceEvents = deviceProvider.CreateDeviceInterfaceEventsSource(DeviceInterfaceClasses.GUID_DEVINTERFACE_VOLUME);
			_volumeInterfaceEvents.DeviceInterfaceArrived += (sender, e) =>
			{
				OnVolumeInterfaceArrived(e.DeviceInterface);
			};
			_volumeInterfaceEvents.DeviceInterfaceDeparted += (sender, e) =>
			{
				OnVolumeInterfaceDeparted(e.DeviceInterface);
			};
		}

		public event EventHandler<DiskEventArgs> DiskArrived;
		public event EventHandler<DiskEventArgs> DiskDeparted;
		public event EventHandler<DiskEventArgs> DiskLayoutChanged;
		public event EventHandler<VolumeEventArgs> VolumeArrived;
		public event EventHandler<VolumeEventArgs> VolumeDeparted;
		public event EventHandler<VolumeEventArgs> VolumeChanged;
		public event EventHandler<VolumeEventArgs> VolumeMountPointsChanged;
		public event EventHandler<VolumeEventArgs> VolumeSizeChanged;

		internal IDeviceProvider DeviceProvider { get; }

		internal DisksCollection Disks { get; }
		IDisksCollection IStorageProvider.Disks => Disks;

		private void OnDiskInterfaceArrived(IDeviceInterface diskInterface)
		{
			Disks.OnDiskArrived(diskInterface);
		}

		private void OnDiskInterfaceDeparted(IDeviceInterface diskInterface)
		{
			Disks.OnDiskDeparted(diskInterface);
		}

		internal VolumesCollection Volumes { get; }
		IVolumesCollection IStorageProvider.Volumes => Volumes;

		private void OnVolumeInterfaceArrived(IDeviceInterface volumeInterface)
		{
			Volumes.OnVolumeArrived(volumeInterface);
		}

		private void OnVolumeInterfaceDeparted(IDeviceInterface volumeInterface)
		{
			Volumes.OnVolumeDeparted(volumeInterface);
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the volume source before the disk source, the reverse of the order Start
			// uses.
			_volumeInterfaceEvents?.Dispose();
			_diskInterfaceEvents?.Dispose();
		}

		public void Start()
		{
			_diskInterfaceEvents.Start();
			_volumeInterfaceEvents.Start();
		}

		public void Refresh()
		{
			// Only logs a trace warning when called on managed thread 1; it does not stop the
			// rescan.
			ThreadVerifier.AssertIsInBackgroundThread();
			// Disks are rescanned before volumes.
			Disks.Refresh(true);
			Volumes.Refresh(true);
		}

		internal void InvokeDiskDeparted(IDisk disk)
		{
			// Each Invoke method catches and discards any exception thrown by a subscriber, so a
			// failing handler never propagates into the collection code that raised the event.
			try
			{
				DiskDeparted?.Invoke(this, new DiskEventArgs(disk));
			}
			catch
			{
			}
		}

		/// <summary>
		/// Raised from Disk when its per-interface event source reports a disk layout change.
		/// </summary>
		internal void InvokeDiskLayoutChanged(IDisk disk)
		{
			try
			{
				DiskLayoutChanged?.Invoke(this, new DiskEventArgs(disk));
			}
			catch
			{
			}
		}

		internal void InvokeVolumeDeparted(IVolume volume)
		{
			try
			{
				VolumeDeparted?.Invoke(this, new VolumeEventArgs(volume));
			}
			catch
			{
			}
		}
		internal void InvokeVolumeChanged(IVolume volume)
		{
			try
			{
				VolumeChanged?.Invoke(this, new VolumeEventArgs(volume));
			}
			catch
			{
			}
		}
		internal void InvokeVolumeMountPointsChanged(IVolume volume)
		{
			try
			{
				VolumeMountPointsChanged?.Invoke(this, new VolumeEventArgs(volume));
			}
			catch
			{
			}
		}
		internal void InvokeVolumeSizeChanged(IVolume volume)
		{
			try
			{
				VolumeSizeChanged?.Invoke(this, new VolumeEventArgs(volume));
			}
			catch
			{
			}
		}

		internal void InvokeDiskArrived(IDisk disk)
		{
			try
			{
				DiskArrived?.Invoke(this, new DiskEventArgs(disk));
			}
			catch
			{
			}
		}

		internal void InvokeVolumeArrived(IVolume volume)
		{
			try
			{
				VolumeArrived?.Invoke(this, new VolumeEventArgs(volume));
			}
			catch
			{
			}
		}
	}
}
