/*
 * Asks a software RAID driver for the disk extents of a RAID set, through a device I/O control, by
 * RAID set number or by member disk number. The three public lookups differ only in the driver
 * device they open and the control code they send, and all of them go through GetMemberExtents. If
 * the driver cannot be opened or the request fails, the sequence is empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using IXDEFEN.NativeIO;
using IXDEFEN.Storage.Native;
using IXDEFEN.Devices;

// ReSharper disable CheckNamespace
namespace IXDEFEN.Storage.Helpers
{
	internal static class SoftRaidHelper
	{
		private static readonly int IOCTL_SOFTRAID_GET_RAID_EXTENTS_FROM_DISK_NUMBER = Ioctl.CTL_CODE(
			IXDEFEN.NativeIO.FILE_DEVICE.UNKNOWN, 2048, IXDEFEN.NativeIO.METHOD.BUFFERED, IXDEFEN.NativeIO.FILE.READ_ACCESS);
		private static readonly int IOCTL_SOFTRAID_GET_RAID_EXTENTS_FROM_RAID_NUMBER = Ioctl.CTL_CODE(
			IXDEFEN.NativeIO.FILE_DEVICE.UNKNOWN, 2049, IXDEFEN.NativeIO.METHOD.BUFFERED, IXDEFEN.NativeIO.FILE.READ_ACCESS);

		public static IEnumerable<DISK_EXTENT> GetMemberExtentsFromRaidNumber(int raidSetNumber)
		{
			return GetMemberExtents(raidSetNumber, @"\\.\SoftRAID", IOCTL_SOFTRAID_GET_RAID_EXTENTS_FROM_RAID_NUMBER);
		}

		public static IEnumerable<DISK_EXTENT> GetSoftRAIDMemberExtentsFromDiskNumber(int diskNumber)
		{
			return GetMemberExtents(diskNumber, @"\\.\SoftRAID", IOCTL_SOFTRAID_GET_RAID_EXTENTS_FROM_DISK_NUMBER);
		}

		public static IEnumerable<DISK_EXTENT> GetAppleRAIDMemberExtentsFromDiskNumber(int diskNumber)
		{
			return GetMemberExtents(diskNumber, @"\\.\AppleRAID", IOCTL_SOFTRAID_GET_RAID_EXTENTS_FROM_DISK_NUMBER);
		}

		/// <summary>
		/// This is a lazy iterator. The device is opened only when enumeration starts, and the
		/// handle and both unmanaged buffers are released when enumeration ends or the enumerator
		/// is disposed.
		/// </summary>
		private static IEnumerable<DISK_EXTENT> GetMemberExtents(int number, string driverPath, int ioctl)
		{
			var file = NativeFile.TryOpenDevice(driverPath,
				NativeFile.DeviceAccessFlags.SynchronizeWithQueryAccess |
				NativeFile.DeviceAccessFlags.FlushAllBuffers |
				NativeFile.DeviceAccessFlags.AllowMultipleHandles);

			if (file != null)
			{
				using (file)
				{
					using (var inputBuffer = HGlobal.Alloc(Marshal.SizeOf<int>()))
					{
						Marshal.WriteInt32(inputBuffer.Handle, number);

						// The output buffer holds the VOLUME_DISK_EXTENTS header plus room for 256
						// DISK_EXTENT entries, and the entries are read from the bytes just after
						// the header.
						var extentsBufferSize = Marshal.SizeOf<VOLUME_DISK_EXTENTS>() + 256 * Marshal.SizeOf<DISK_EXTENT>();

						using (var outputBuffer = HGlobal.Alloc(extentsBufferSize))
						{
							if (file.TryDeviceIoControl(ioctl, inputBuffer, outputBuffer))
							{
								var outPtr = outputBuffer.Handle;

								var volumeDiskExtents = Marshal.PtrToStructure<VOLUME_DISK_EXTENTS>(outPtr);

								var diskExtentPtr = IntPtr.Add(outPtr, Marshal.SizeOf<VOLUME_DISK_EXTENTS>());

								for (var extentIndex = 0; extentIndex < volumeDiskExtents.NumberOfDiskExtents; extentIndex++)
								{
									var diskExtent = Marshal.PtrToStructure<DISK_EXTENT>(diskExtentPtr);

									// Zero-length extents are skipped, so fewer items can come
									// back than NumberOfDiskExtents reports, although the pointer
									// still steps past each one.
									if (diskExtent.ExtentLength != 0)
									{
										yield return diskExtent;
									}

									diskExtentPtr = IntPtr.Add(diskExtentPtr, Marshal.SizeOf<DISK_EXTENT>());
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// True when the interface's device reports itself as either a SoftRAID or an AppleRAID
		/// virtual disk.
		/// </summary>
		public static bool IsVirtualRAIDDisk(IDeviceInterface diskInterface)
		{
			return diskInterface.Device.IsSoftRAIDVirtualDisk() || diskInterface.Device.IsAppleRAIDVirtualDisk();
		}
	}
}
