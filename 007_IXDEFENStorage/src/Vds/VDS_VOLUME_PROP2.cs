using System;
using System.Runtime.InteropServices;
using IXDEFEN.NativeIO;

namespace IXDEFEN.Storage.Vds
{
	/// <summary>
	/// Managed copy of VDS_VOLUME_PROP2_NATIVE: the name is read as a string and the unique ID
	/// copied into an array of cbUniqueID bytes.
	/// </summary>
	internal struct VDS_VOLUME_PROP2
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
		internal byte[] pUniqueID;

		internal VDS_VOLUME_PROP2(VDS_VOLUME_PROP2_NATIVE native)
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
			pUniqueID = new byte[native.cbUniqueID];
			if (native.pUniqueID != IntPtr.Zero)
			{
				Marshal.Copy(native.pUniqueID, pUniqueID, 0, pUniqueID.Length);
			}
		}
	}
}
