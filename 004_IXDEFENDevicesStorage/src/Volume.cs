using IXDEFEN.Devices.Storage.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace IXDEFEN.Devices.Storage
{
	/// <summary>
	/// A volume, over its volume device interface; like Disk, every property queries the system on
	/// each access.
	/// </summary>
	internal class Volume : StorageItem, IVolume
	{
		private const int MAX_PATH = 261;

		public Volume(StorageProvider storageProvider, IDeviceInterface deviceInterface)
			: base(storageProvider, deviceInterface)
		{
		}

		/// <summary>
		/// The "\\?\Volume{GUID}\" name the mount manager gives the volume; null when it has none.
		/// </summary>
		public string GuidPath
		{
			get
			{
				var buffer = new char[MAX_PATH];
				return NativeMethods.GetVolumeNameForVolumeMountPointW(DeviceInterface.FilePath.EnsureTrailingBackslash(), buffer, buffer.Length)
					? StringHelper.FromNullSeparated(buffer, buffer.Length).FirstOrDefault()
					: null;
			}
		}

		/// <summary>
		/// Drive letters and folder mount points, each ending in a backslash.
		/// </summary>
		public IEnumerable<string> MountPoints
		{
			get
			{
				var guidPath = GuidPath;
				if (guidPath == null)
				{
					return Array.Empty<string>();
				}

				var buffer = new char[MAX_PATH];
				int length;
				while (!NativeMethods.GetVolumePathNamesForVolumeNameW(guidPath, buffer, buffer.Length, out length))
				{
					// A list too long for the buffer reports the length it needs; any other
					// failure lists nothing.
					if (length <= buffer.Length)
					{
						return Array.Empty<string>();
					}
					buffer = new char[length];
				}

				return StringHelper.FromNullSeparated(buffer, length);
			}
		}

		public string Name => MountPoints.FirstOrDefault() ?? GuidPath;

		public string Path => DeviceInterface.FilePath;

		public string FriendlyName
		{
			get
			{
				var label = Label;
				return string.IsNullOrEmpty(label) ? Name : label;
			}
		}

		public bool ContainsSystemResources =>
			MountPoints.Contains(System.IO.Path.GetPathRoot(Environment.SystemDirectory), StringComparer.OrdinalIgnoreCase);

		public DriveType DriveType
		{
			get
			{
				var guidPath = GuidPath;
				return guidPath == null ? DriveType.NoRootDirectory : (DriveType)NativeMethods.GetDriveTypeW(guidPath);
			}
		}

		public bool IsReady => TryGetVolumeInformation(out _, out _);

		public string FileSystemName => TryGetVolumeInformation(out _, out var fileSystemName) ? fileSystemName : null;

		public string Label => TryGetVolumeInformation(out var label, out _) ? label : null;

		/// <summary>
		/// Fails, like a drive that is not ready, while no file system is mounted.
		/// </summary>
		private bool TryGetVolumeInformation(out string label, out string fileSystemName)
		{
			var guidPath = GuidPath;
			var labelBuffer = new char[MAX_PATH];
			var fileSystemNameBuffer = new char[MAX_PATH];
			if (guidPath == null || !NativeMethods.GetVolumeInformationW(guidPath, labelBuffer, labelBuffer.Length,
				out _, out _, out _, fileSystemNameBuffer, fileSystemNameBuffer.Length))
			{
				label = fileSystemName = null;
				return false;
			}

			label = StringHelper.FromNullSeparated(labelBuffer, labelBuffer.Length).FirstOrDefault() ?? string.Empty;
			fileSystemName = StringHelper.FromNullSeparated(fileSystemNameBuffer, fileSystemNameBuffer.Length).FirstOrDefault();
			return true;
		}

		public long AvailableCapacity =>
			GuidPath is string guidPath && NativeMethods.GetDiskFreeSpaceExW(guidPath, out var available, out _, out _) ? available : 0;

		public long TotalCapacity =>
			GuidPath is string guidPath && NativeMethods.GetDiskFreeSpaceExW(guidPath, out _, out var total, out _) ? total : 0;

		/// <summary>
		/// The disk the volume lies on; a volume spanning several disks has no single device
		/// number and lists none.
		/// </summary>
		public IEnumerable<IDisk> RelatedDisks
		{
			get
			{
				int deviceNumber;
				try
				{
					using (var deviceFile = OpenDevice())
					{
						deviceNumber = deviceFile.DeviceIoControl<STORAGE_DEVICE_NUMBER>(IOCTL_STORAGE.GET_DEVICE_NUMBER).DeviceNumber;
					}
				}
				catch (Win32Exception)
				{
					return Array.Empty<IDisk>();
				}

				return StorageProvider.Disks.Where(d => d.DeviceNumber == deviceNumber).ToArray();
			}
		}

		public override bool Equals(object obj) => obj is Volume other && DeviceInterface.Equals(other.DeviceInterface);

		public override int GetHashCode() => DeviceInterface.GetHashCode();

		public override string ToString() => FriendlyName;

		protected override void DeviceNotifications_DeviceCustomEvent(object sender, DeviceCustomEventArgs e)
		{
			if (e.EventGuid == CustomEvents.GUID_IO_VOLUME_NAME_CHANGE)
			{
				StorageProvider.InvokeVolumeMountPointsChanged(this);
			}
			else if (e.EventGuid == CustomEvents.GUID_IO_VOLUME_CHANGE_SIZE)
			{
				StorageProvider.InvokeVolumeSizeChanged(this);
			}
			else if (e.EventGuid == CustomEvents.GUID_IO_VOLUME_CHANGE
				|| e.EventGuid == CustomEvents.GUID_IO_VOLUME_MOUNT
				|| e.EventGuid == CustomEvents.GUID_IO_VOLUME_DISMOUNT)
			{
				StorageProvider.InvokeVolumeChanged(this);
			}
		}
	}
}
