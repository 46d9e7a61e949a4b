/*
 * A managed copy of the native provider property structure. The ids, type, flags, stripe-size
 * flags and rebuild priority are copied as they are, and the name and version pointers are read
 * into strings.
 */
using System;
using IXDEFEN.NativeIO;

namespace IXDEFEN.Storage.Vds
{
	internal struct VDS_PROVIDER_PROP
	{
		internal Guid id;
		internal string pwszName;
		internal Guid guidVersionId;
		internal string pwszVersion;
		internal VDS_PROVIDER_TYPE type;
		internal VDS_PROVIDER_FLAG ulFlags;
		internal uint ulStripeSizeFlags;
		internal ushort sRebuildPriority;

		internal VDS_PROVIDER_PROP(VDS_PROVIDER_PROP_NATIVE native)
		{
			id = native.id;
			pwszName = IntPtrExtensions.ReadString(native.pwszName);
			guidVersionId = native.guidVersionId;
			pwszVersion = IntPtrExtensions.ReadString(native.pwszVersion);
			type = native.type;
			ulFlags = native.ulFlags;
			ulStripeSizeFlags = native.ulStripeSizeFlags;
			sRebuildPriority = native.sRebuildPriority;
		}
	}
}
