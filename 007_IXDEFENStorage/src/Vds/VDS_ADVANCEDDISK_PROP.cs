/*
 * A managed copy of the native advanced-disk property structure. Each pointer-held text field is
 * turned into a string through IntPtrExtensions.ReadString, and every numeric, enum and signature
 * field is copied unchanged. This lets callers read the disk's identity, geometry, status and
 * flags without touching the native pointers.
 */
using IXDEFEN.NativeIO;

namespace IXDEFEN.Storage.Vds
{
	internal struct VDS_ADVANCEDDISK_PROP
	{
		internal string pwszId;
		internal string pwszPathname;
		internal string pwszLocation;
		internal string pwszFriendlyName;
		internal string pswzIdentifier;

		internal ushort usIdentifierFormat;
		internal uint ulNumber;

		internal string pwszSerialNumber;
		internal string pwszFirmwareVersion;
		internal string pwszManufacturer;
		internal string pwszModel;

		internal ulong ullTotalSize;
		internal ulong ullAllocatedSize;

		internal uint ulLogicalSectorSize;
		internal uint ulPhysicalSectorSize;

		internal uint ulPartitionCount;

		internal DiskStatus status;
		internal DiskHealth health;
		internal BusType BusType;
		internal PartitionStyle PartitionStyle;
		internal VDS_DISK_SIGNATURE Signature;

		internal VDS_DISK_FLAG ulFlags;
		internal DeviceType dwDeviceType;

		/// <summary>
		/// The fields are filled in the order they are declared, text first and then numbers. A new
		/// native member needs a field here and a matching assignment, or the field stays at its
		/// default value.
		/// </summary>
		internal VDS_ADVANCEDDISK_PROP(VDS_ADVANCEDDISK_PROP_NATIVE native)
		{
			pwszId = IntPtrExtensions.ReadString(native.pwszId);
			pwszPathname = IntPtrExtensions.ReadString(native.pwszPathname);
			pwszLocation = IntPtrExtensions.ReadString(native.pwszLocation);
			pwszFriendlyName = IntPtrExtensions.ReadString(native.pwszFriendlyName);
			pswzIdentifier = IntPtrExtensions.ReadString(native.pswzIdentifier);

			usIdentifierFormat = native.usIdentifierFormat;
			ulNumber = native.ulNumber;

			pwszSerialNumber = IntPtrExtensions.ReadString(native.pwszSerialNumber);
			pwszFirmwareVersion = IntPtrExtensions.ReadString(native.pwszFirmwareVersion);
			pwszManufacturer = IntPtrExtensions.ReadString(native.pwszManufacturer);
			pwszModel = IntPtrExtensions.ReadString(native.pwszModel);

			ullTotalSize = native.ullTotalSize;
			ullAllocatedSize = native.ullAllocatedSize;

			ulLogicalSectorSize = native.ulLogicalSectorSize;
			ulPhysicalSectorSize = native.ulPhysicalSectorSize;

			ulPartitionCount = native.ulPartitionCount;

			status = native.status;
			health = native.health;
			BusType = native.BusType;
			PartitionStyle = native.PartitionStyle;
			Signature = native.Signature;

			ulFlags = native.ulFlags;
			dwDeviceType = native.dwDeviceType;
		}
	}
}
