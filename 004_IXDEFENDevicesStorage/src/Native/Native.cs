using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Devices.Storage.Native
{
	/// <summary>
	/// IOCTL_STORAGE_* control codes (device type 0x2D, buffered, any access).
	/// </summary>
	internal static class IOCTL_STORAGE
	{
		public const int CHECK_VERIFY2 = 0x2D0800;
		public const int GET_DEVICE_NUMBER = 0x2D1080;
	}

	/// <summary>
	/// IOCTL_DISK_* control codes (device type 7, buffered, any access).
	/// </summary>
	internal static class IOCTL_DISK
	{
		public const int GET_DRIVE_GEOMETRY = 0x70000;
		public const int IS_WRITABLE = 0x70024;
		public const int GET_DRIVE_LAYOUT_EX = 0x70050;
		public const int GET_DRIVE_GEOMETRY_EX = 0x700A0;
	}

	internal struct STORAGE_DEVICE_NUMBER
	{
		public int DeviceType;
		public int DeviceNumber;
		public int PartitionNumber;
	}

	/// <summary>
	/// MEDIA_TYPE, the kinds a hard disk reports.
	/// </summary>
	public enum MediaType
	{
		Unknown = 0,
		RemovableMedia = 11,
		FixedMedia = 12,
	}

	/// <summary>
	/// PARTITION_STYLE in the numbering of the disk IOCTLs.
	/// </summary>
	public enum PartitionStyle
	{
		MBR = 0,
		GPT = 1,
		RAW = 2,
	}

	internal struct DISK_GEOMETRY
	{
		public long Cylinders;
		public MediaType MediaType;
		public int TracksPerCylinder;
		public int SectorsPerTrack;
		public int BytesPerSector;
	}

	internal struct DISK_GEOMETRY_EX
	{
		public DISK_GEOMETRY Geometry;
		public long DiskSize;
		public byte Data;
	}

	/// <summary>
	/// The header of a drive layout: style, entry count and the style-specific union (40 bytes);
	/// the PARTITION_INFORMATION_EX entries follow it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 48)]
	internal struct DRIVE_LAYOUT_INFORMATION_EX
	{
		public PartitionStyle PartitionStyle;
		public uint PartitionCount;
	}

	/// <summary>
	/// The common part of an entry (32 bytes); the style-specific union part (112 bytes) follows.
	/// </summary>
	internal struct PARTITION_INFORMATION_EX
	{
		public PartitionStyle PartitionStyle;
		public long StartingOffset;
		public long PartitionLength;
		public uint PartitionNumber;
		[MarshalAs(UnmanagedType.U1)]
		public bool RewritePartition;
		[MarshalAs(UnmanagedType.U1)]
		public bool IsServicePartition;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct PARTITION_INFORMATION_GPT
	{
		public Guid PartitionType;
		public Guid PartitionId;
		public ulong Attributes;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 36)]
		public string Name;
	}

	/// <summary>
	/// Sized as the whole union (the GPT part's 112 bytes), so reading it moves to the next entry.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 112)]
	internal struct PARTITION_INFORMATION_MBR
	{
		public byte PartitionType;
		[MarshalAs(UnmanagedType.U1)]
		public bool BootIndicator;
		[MarshalAs(UnmanagedType.U1)]
		public bool RecognizedPartition;
		public uint HiddenSectors;
		public Guid PartitionId;
	}

	internal static class NativeMethods
	{
		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool GetVolumeNameForVolumeMountPointW(string volumeMountPoint, char[] volumeName, int bufferLength);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool GetVolumePathNamesForVolumeNameW(string volumeName, char[] volumePathNames, int bufferLength, out int returnLength);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool GetVolumeInformationW(string rootPathName, char[] volumeNameBuffer, int volumeNameSize,
			out uint volumeSerialNumber, out uint maximumComponentLength, out uint fileSystemFlags, char[] fileSystemNameBuffer, int fileSystemNameSize);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		public static extern bool GetDiskFreeSpaceExW(string directoryName, out long freeBytesAvailable, out long totalNumberOfBytes, out long totalNumberOfFreeBytes);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
		public static extern int GetDriveTypeW(string rootPathName);
	}
}
