/*
 * A managed copy of the native volume property structure. The id, type, status, health, transition
 * state, size, flags and recommended file system are copied directly, and the name pointer is read
 * into a string.
 */
using System;
using IXDEFEN.NativeIO;

namespace IXDEFEN.Storage.Vds
{
	internal struct VDS_VOLUME_PROP
	{
		internal Guid id;
		internal VolumeType type;
		internal VolumeStatus status;
		internal DiskHealth health;
		internal Transitionstate TransitionState;
		internal ulong ullSize;
		internal VDS_VOLUME_FLAG ulFlags;
		internal FileSystemType RecommendedFileSystemType;
		internal string pwszName;

		internal VDS_VOLUME_PROP(VDS_VOLUME_PROP_NATIVE native)
		{
			id = native.id;
			type = native.type;
			status = native.status;
			health = native.health;
			TransitionState = native.TransitionState;
			ullSize = native.ullSize;
			ulFlags = native.ulFlags;
			RecommendedFileSystemType = native.RecommendedFileSystemType;
			pwszName = IntPtrExtensions.ReadString(native.pwszName);
		}
	}
}
