/*
 * Holds a volume's properties in native layout, with two pointer fields, the name string and the
 * unique-ID buffer, which Dispose frees through VdsPtr.Free.
 */
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Vds;

using Vds.Attributes;

/// <summary>
/// Native layout for the VDS_VOLUME_PROP2 structure.
/// </summary>
// ReSharper disable once InconsistentNaming
#pragma warning disable CA1815 // Override equals and operator equals on value types
#pragma warning disable IDE0130 // Namespace does not match folder structure
#pragma warning disable format
#pragma warning disable type

[StructLayout(LayoutKind.Sequential)]
internal struct VDS_VOLUME_PROP2_NATIVE : IDisposable
{
    /// <summary>
    /// Field order and widths must match the native record, because sequential layout maps each
    /// field by position; enums marshal by their underlying type.
    /// </summary>
    internal Guid                id;
    internal VolumeType          type;
    internal VolumeStatus        status;
    internal DiskHealth          health;
    internal Transitionstate     TransitionState;
    internal ulong               ullSize;
    internal VDS_VOLUME_FLAG     ulFlags;
    internal FileSystemType      RecommendedFileSystemType;
    internal uint                cbUniqueID;
    [CoTaskMem] internal IntPtr  pwszName;
    [CoTaskMem] internal IntPtr  pUniqueID;

    public void Dispose()
    {
        VdsPtr.Free(ref pwszName);
        VdsPtr.Free(ref pUniqueID);
    }
}
