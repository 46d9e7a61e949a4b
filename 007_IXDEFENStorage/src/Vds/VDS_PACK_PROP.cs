/*
 * A managed copy of the native pack properties, with the name pointer read into a string.
 */
using System;
using IXDEFEN.NativeIO;

namespace IXDEFEN.Storage.Vds
{
	internal struct VDS_PACK_PROP
	{
		internal Guid id;
		internal string pwszName;
		internal VDS_PACK_STATUS status;
		internal VDS_PACK_FLAG ulFlags;

		internal VDS_PACK_PROP(VDS_PACK_PROP_NATIVE native)
		{
			id = native.id;
			pwszName = IntPtrExtensions.ReadString(native.pwszName);
			status = native.status;
			ulFlags = native.ulFlags;
		}
	}
}
