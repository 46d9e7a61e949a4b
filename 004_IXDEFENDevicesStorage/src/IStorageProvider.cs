using IXDEFEN.Core;
using IXDEFEN.Devices.Storage.Native;
using System;
using System.Collections.Generic;
using System.IO;

namespace IXDEFEN.Devices.Storage
{
	/// <summary>
	/// The disks and volumes of the machine and the events of their arrival, departure and
	/// change.
	/// </summary>
	public interface IStorageProvider : IDisposable, IStartable
	{
		IDisksCollection Disks { get; }

		/// <summary>
		/// Enumerating returns a snapshot copy, and the first enumeration fills the list without
		/// raising any events.
		/// </summary>
		IVolumesCollection Volumes { get; }

		/// <summary>
		/// Lists disks and volumes again, raising events for every difference.
		/// </summary>
		void Refresh();

		event EventHandler<DiskEventArgs> DiskArrived;
		event EventHandler<DiskEventArgs> DiskDeparted;
		event EventHandler<DiskEventArgs> DiskLayoutChanged;
		/// <summary>
		/// VolumeArrived and VolumeDeparted are raised only after Volumes already shows the change,
		/// and outside the collection lock.
		/// </summary>
		event EventHandler<VolumeEventArgs> VolumeArrived;
		event EventHandler<VolumeEventArgs> VolumeDeparted;
		event EventHandler<VolumeEventArgs> VolumeChanged;
		/// <summary>
		/// Raised on a volume name change. A volume change, mount or dismount raises VolumeChanged
		/// instead.
		/// </summary>
		event EventHandler<VolumeEventArgs> VolumeMountPointsChanged;
		event EventHandler<VolumeEventArgs> VolumeSizeChanged;
	}

	public interface IDisksCollection : IEnumerable<IDisk>
	{
	}

	public interface IVolumesCollection : IEnumerable<IVolume>
	{
	}

	public interface IDisk
	{
		int DeviceNumber { get; }
		string FriendlyName { get; }
		IEnumerable<IVolume> RelatedVolumes { get; }
		bool IsReady { get; }
		bool IsWritable { get; }
		long Size { get; }
		MediaType MediaType { get; }
		PartitionStyle PartitionStyle { get; }
		IEnumerable<IPartition> Partitions { get; }
	}

	/// <summary>
	/// In Volume, every property asks the system on each read, so two reads can differ.
	/// </summary>
	public interface IVolume
	{
		IEnumerable<IDisk> RelatedDisks { get; }
		IEnumerable<string> MountPoints { get; }
		string GuidPath { get; }
		bool ContainsSystemResources { get; }
		string FriendlyName { get; }
		IDeviceInterface DeviceInterface { get; }
		string Path { get; }
		DriveType DriveType { get; }
		bool IsReady { get; }
		string FileSystemName { get; }
		string Label { get; }
		string Name { get; }
		long AvailableCapacity { get; }
		long TotalCapacity { get; }
	}

	public interface IPartition
	{
		PartitionStyle PartitionStyle { get; }
		int PartitionNumber { get; }
		long Offset { get; }
		long Size { get; }
	}

	public interface IGptPartition : IPartition
	{
	}

	public interface IMbrPartition : IPartition
	{
	}

	public class VolumeEventArgs : EventArgs
	{
		public VolumeEventArgs(IVolume volume)
		{
			Volume = volume;
		}

		public IVolume Volume { get; }
	}
}
