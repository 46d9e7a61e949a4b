/*
 * A managed copy of the native disk property structure. Its id, status, health, type, size,
 * geometry, flags, bus, partition style and signature are copied as they are. Its five pointer
 * fields, address, name, friendly name, adaptor name and device path, are read into strings with
 * IntPtrExtensions.ReadString, so callers never handle the native pointers.
 */
using System;
using IXDEFEN.NativeIO;

namespace IXDEFEN.Storage.Vds
{
	internal struct VDS_DISK_PROP
	{
		internal Guid id;
		internal DiskStatus status;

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

		/// <summary>
		/// Every field is assigned, as a struct constructor requires, and each string comes from
		/// its same-named native pointer.
		/// </summary>
		internal VDS_DISK_PROP(VDS_DISK_PROP_NATIVE native)
		{
			id = native.id;
			status = native.status;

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
		}
	}
}
