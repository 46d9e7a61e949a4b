/*
 * A managed copy of the native file-system property structure. The type, volume id, flags,
 * allocation-unit counts and unit size are copied directly, and the label pointer is read into a
 * string.
 */
using System;
using IXDEFEN.NativeIO;

namespace IXDEFEN.Storage.Vds
{
	internal struct VDS_FILE_SYSTEM_PROP
	{
		internal FileSystemType type;
		internal Guid volumeId;
		internal VDS_FILE_SYSTEM_PROP_FLAG ulFlags;
		internal ulong ullTotalAllocationUnits;
		internal ulong ullAvailableAllocationUnits;
		internal uint ulAllocationUnitSize;
		internal string pwszLabel;

		internal VDS_FILE_SYSTEM_PROP(VDS_FILE_SYSTEM_PROP_NATIVE native)
		{
			type = native.type;
			volumeId = native.volumeId;
			ulFlags = native.ulFlags;
			ullTotalAllocationUnits = native.ullTotalAllocationUnits;
			ullAvailableAllocationUnits = native.ullAvailableAllocationUnits;
			ulAllocationUnitSize = native.ulAllocationUnitSize;
			pwszLabel = IntPtrExtensions.ReadString(native.pwszLabel);
		}
	}
}
