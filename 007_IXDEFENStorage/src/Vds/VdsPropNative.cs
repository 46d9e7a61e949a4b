using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Vds
{
    using Vds.Attributes;

    [StructLayout(LayoutKind.Sequential)]
    internal struct VDS_FILE_SYSTEM_PROP_NATIVE : IDisposable
    {
        internal FileSystemType type;
        internal Guid volumeId;
        internal VDS_FILE_SYSTEM_PROP_FLAG ulFlags;
        internal ulong ullTotalAllocationUnits;
        internal ulong ullAvailableAllocationUnits;
        internal uint ulAllocationUnitSize;
        [CoTaskMem] internal IntPtr pwszLabel;

        /// <summary>
        /// A struct copy shares the pointer. Dispose only one copy, since the others keep the freed
        /// address.
        /// </summary>
        public void Dispose()
        {
            // Free zeroes the field, so a second Dispose of the same variable does nothing.
            VdsPtr.Free(ref pwszLabel);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct VDS_PACK_PROP_NATIVE : IDisposable
    {
        internal Guid id;
        [CoTaskMem] internal IntPtr pwszName;
        internal VDS_PACK_STATUS status;
        internal VDS_PACK_FLAG ulFlags;

        public void Dispose()
        {
            VdsPtr.Free(ref pwszName);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct VDS_VOLUME_PROP_NATIVE : IDisposable
    {
        internal Guid id;
        internal VolumeType type;
        internal VolumeStatus status;
        internal DiskHealth health;
        internal Transitionstate TransitionState;
        internal ulong ullSize;
        internal VDS_VOLUME_FLAG ulFlags;
        internal FileSystemType RecommendedFileSystemType;
        [CoTaskMem] internal IntPtr pwszName;

        public void Dispose()
        {
            VdsPtr.Free(ref pwszName);
        }
    }
}
