using System;
using IXDEFEN.NativeIO;

namespace IXDEFEN.Storage.Vds
{
	/// <summary>
	/// Managed copy of VDS_DISK_PROP2_NATIVE: scalar fields are assigned directly, the string
	/// pointers read through IntPtrExtensions.ReadString.
	/// </summary>
	internal struct VDS_DISK_PROP2
	{
		/// <summary>
		/// Holds no native memory, so a copy can outlive the native struct and move between
		/// threads.
		/// </summary>
		internal Guid id;
		internal DiskStatus status;
		internal VDS_DISK_OFFLINE_REASON OfflineReason;
		internal LUNReserveMode ReserveMode;
		internal DiskHealth health;
		internal DeviceType dwDeviceType;
		internal MediaType dwMediaType;
		internal ulong ullSize;
		internal uint ulBytesPerSector;
		internal uint ulSectorsPerTrack;
		internal uint ulTracksPerCylinder;
		internal VDS_DISK_FLAG ulFlags;
		internal BusType BusType;
		internal PartitionStyle PartitionStyle;
		internal VDS_DISK_SIGNATURE Signature;
		internal string pwszDiskAddress;
		internal string pwszName;
		internal string pwszFriendlyName;
		internal string pwszAdaptorName;
		internal string pwszDevicePath;
		internal string pwszLocationPath;

		/// <summary>
		/// Reads the strings but frees nothing; the native struct's pointers remain with its
		/// holder, who must still release them.
		/// </summary>
		internal VDS_DISK_PROP2(VDS_DISK_PROP2_NATIVE native)
		{
			id = native.id;
			status = native.status;
			OfflineReason = native.OfflineReason;
			ReserveMode = native.ReserveMode;
			health = native.health;
			dwDeviceType = native.dwDeviceType;
			dwMediaType = native.dwMediaType;
			ullSize = native.ullSize;
			ulBytesPerSector = native.ulBytesPerSector;
			ulSectorsPerTrack = native.ulSectorsPerTrack;
			ulTracksPerCylinder = native.ulTracksPerCylinder;
			ulFlags = native.ulFlags;
			BusType = native.BusType;
			PartitionStyle = native.PartitionStyle;
			Signature = native.Signature;
			pwszDiskAddress = IntPtrExtensions.ReadString(native.pwszDiskAddress);
			pwszName = IntPtrExtensions.ReadString(native.pwszName);
			pwszFriendlyName = IntPtrExtensions.ReadString(native.pwszFriendlyName);
			pwszAdaptorName = IntPtrExtensions.ReadString(native.pwszAdaptorName);
			pwszDevicePath = IntPtrExtensions.ReadString(native.pwszDevicePath);
			pwszLocationPath = IntPtrExtensions.ReadString(native.pwszLocationPath);
		}
	}
}
