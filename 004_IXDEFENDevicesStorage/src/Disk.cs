/*
 * Wraps one disk device interface and answers questions about it by sending storage and disk I/O
 * control requests to the device. The constructor reads the device number once. Every other query
 * opens a fresh handle and first checks for media with CHECK_VERIFY2; if that check fails, it
 * returns a fallback value instead of querying. Partition data comes from a native drive layout
 * buffer that is parsed entry by entry. Related volumes are found by asking the owning
 * StorageProvider's volumes, and layout-change notifications are passed back to that provider.
 */
using IXDEFEN.Devices.Storage.Native;
using IXDEFEN.NativeIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace IXDEFEN.Devices.Storage
{
	internal class Disk : StorageItem, IDisk
	{
		public Disk(StorageProvider storageProvider, IDeviceInterface deviceInterface)
			: base(storageProvider, deviceInterface)
		{
			// Any failure opening the device or reading its number propagates out of the
			// constructor. DisksCollection.Refresh drops such disks, while OnDiskArrived lets the
			// exception reach its caller.
			using (var deviceFile = OpenDevice())
			{
				var deviceNumberInfo = deviceFile.DeviceIoControl<STORAGE_DEVICE_NUMBER>(IOCTL_STORAGE.GET_DEVICE_NUMBER);
				DeviceNumber = deviceNumberInfo.DeviceNumber;
			}
		}

		public int DeviceNumber { get; }

		public string FriendlyName => $"Disk {DeviceNumber}: {DeviceInterface.FriendlyName}";

		public override string ToString() => FriendlyName;

		internal void InvalidateCachedProperties(bool sendNotifications)
		{
		}

		/// <summary>
		/// Evaluated eagerly on every read: each volume in the provider is asked whether its
		/// RelatedDisks contain this disk.
		/// </summary>
		public IEnumerable<IVolume> RelatedVolumes =>
			StorageProvider.Volumes
				.Where(v => v.RelatedDisks.Contains(this))
				.ToArray();

		public bool IsReady
		{
			get
			{
				// Unlike the other queries, this one tolerates a device that cannot be opened and
				// reports false instead of throwing. It also does not check the thread.
				using (var deviceFile = NativeFile.TryOpenDevice(DeviceInterface.FilePath))
				{
					if (deviceFile is null)
					{
						return false;
					}

					return deviceFile.TryDeviceIoControl(IOCTL_STORAGE.CHECK_VERIFY2);
				}
			}
		}

		public bool IsWritable
		{
			get
			{
				ThreadVerifier.AssertIsInBackgroundThread();
				using (var deviceFile = OpenDevice())
				{
					// The writability request is sent only when the media check succeeds, because
					// && short-circuits.
					return deviceFile.TryDeviceIoControl(IOCTL_STORAGE.CHECK_VERIFY2) &&
						deviceFile.TryDeviceIoControl(IOCTL_DISK.IS_WRITABLE);
				}
			}
		}

		public long Size
		{
			get
			{
				ThreadVerifier.AssertIsInBackgroundThread();
				using (var deviceFile = OpenDevice())
				{
					if (deviceFile.TryDeviceIoControl(IOCTL_STORAGE.CHECK_VERIFY2))
					{
						var geometry = deviceFile.DeviceIoControl<DISK_GEOMETRY_EX>(IOCTL_DISK.GET_DRIVE_GEOMETRY_EX);
						return geometry.DiskSize;
					}
				}

				// A disk without media reports a size of 0.
				return 0;
			}
		}

		public MediaType MediaType
		{
			get
			{
				ThreadVerifier.AssertIsInBackgroundThread();
				using (var deviceFile = OpenDevice())
				{
					if (deviceFile.TryDeviceIoControl(IOCTL_STORAGE.CHECK_VERIFY2))
					{
						var geometry = deviceFile.DeviceIoControl<DISK_GEOMETRY>(IOCTL_DISK.GET_DRIVE_GEOMETRY);
						return geometry.MediaType;
					}
				}

				return MediaType.Unknown;
			}
		}

		/// <summary>
		/// Returns native memory that the caller owns and must dispose. The buffer is fixed at 4096
		/// bytes, and if the request fails it is freed here before the exception is rethrown.
		/// </summary>
		private INativeMemory GetDriveLayout(NativeFile deviceFile)
		{
			var bufferSize = 4096;
			HGlobal memory = HGlobal.Alloc(bufferSize);
			try
			{
				deviceFile.DeviceIoControl(IOCTL_DISK.GET_DRIVE_LAYOUT_EX, null, memory);
				return memory;
			}
			catch
			{
				memory.Dispose();
				throw;
			}
		}

		public PartitionStyle PartitionStyle
		{
			get
			{
				ThreadVerifier.AssertIsInBackgroundThread();
				using (var deviceFile = OpenDevice())
				{
					if (deviceFile.TryDeviceIoControl(IOCTL_STORAGE.CHECK_VERIFY2))
					{
						using (var memory = GetDriveLayout(deviceFile))
						{
							var bufferReader = new BufferReader(memory.Handle);
							var driveLayout = bufferReader.Read<DRIVE_LAYOUT_INFORMATION_EX>();
							return driveLayout.PartitionStyle;
						}
					}
				}

				// A disk that fails the media check reports MBR rather than an unknown style.
				return PartitionStyle.MBR;
			}
		}

		public IEnumerable<IPartition> Partitions
		{
			get
			{
				ThreadVerifier.AssertIsInBackgroundThread();
				using (var deviceFile = OpenDevice())
				{
					if (deviceFile.TryDeviceIoControl(IOCTL_STORAGE.CHECK_VERIFY2))
					{
						using (var memory = GetDriveLayout(deviceFile))
						{
							var bufferReader = new BufferReader(memory.Handle);
							// The layout header is read first, which leaves the reader positioned
							// at the first partition entry.
							var driveLayout = bufferReader.Read<DRIVE_LAYOUT_INFORMATION_EX>();
							var partitions = new List<IPartition>();
							for (uint i = 0; i < driveLayout.PartitionCount; i++)
							{
								// Each entry is read as its common part followed by its
								// style-specific part, so the reader advances in step with the
								// entries.
								var partitionInformation = bufferReader.Read<PARTITION_INFORMATION_EX>();
								if (partitionInformation.PartitionStyle == PartitionStyle.GPT)
								{
									var gpt = bufferReader.Read<PARTITION_INFORMATION_GPT>();
									partitions.Add(new GptPartition(partitionInformation, gpt));
								}
								else if (partitionInformation.PartitionStyle == PartitionStyle.MBR)
								{
									var mbr = bufferReader.Read<PARTITION_INFORMATION_MBR>();
									partitions.Add(new MbrPartition(partitionInformation, mbr));
								}
								else
								{
									partitions.Add(new UnknownPartition(partitionInformation));
									// For any other style, the reader skips forward by the size of
									// the GPT part so the next entry is read from the following
									// position.
									bufferReader.Skip(Marshal.SizeOf<PARTITION_INFORMATION_GPT>());
								}
							}

							return partitions;
						}
					}
				}

				return Array.Empty<IPartition>();
			}
		}

		protected override void DeviceNotifications_DeviceCustomEvent(object sender, DeviceCustomEventArgs e)
		{
			// Only disk layout change events are forwarded; every other custom event is ignored.
			if (e.EventGuid == CustomEvents.GUID_IO_DISK_LAYOUT_CHANGE)
			{
				StorageProvider.InvokeDiskLayoutChanged(this);
			}
		}
	}
}
