/*
 * Mirrors the native first-version disk property record, which has no offline reason or location
 * path; Dispose frees its five string pointers through VdsPtr.Free.
 */
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Vds;

// ReSharper disable once InconsistentNaming
#pragma warning disable CA1815 // Override equals and operator equals on value types
#pragma warning disable IDE0130 // Namespace does not match folder structure
#pragma warning disable format
#pragma warning disable type

[StructLayout(LayoutKind.Sequential)]
internal struct VDS_DISK_PROP_NATIVE : IDisposable
{
    /// <summary>
    /// Sequential layout places fields by position, so reordering or retyping any of them breaks
    /// marshaling from native memory.
    /// </summary>
    internal Guid                   id;
    internal DiskStatus             status; 
    internal LUNReserveMode         ReserveMode;
    internal DiskHealth             health;
    internal DeviceType             dwDeviceType;
    internal MediaType              dwMediaType;
    internal ulong                  ullSize;
    internal uint                   ulBytesPerSector;
    internal uint                   ulSectorsPerTrack;
    internal uint                   ulTracksPerCylinder;
    internal VDS_DISK_FLAG          ulFlags;
    internal BusType                BusType;
    internal PartitionStyle         PartitionStyle;
    /// <summary>
    /// The signature is a nested struct stored inline, not a pointer, so Dispose leaves it alone.
    /// </summary>
    internal VDS_DISK_SIGNATURE     Signature;
    /// <summary>
    /// Dispose is the only code shown that frees these pointers, and copies of the struct share
    /// them, so dispose exactly one copy.
    /// </summary>
    internal IntPtr                 pwszDiskAddress;
    internal IntPtr                 pwszName;//PWSTR
    internal IntPtr                 pwszFriendlyName;
    internal IntPtr                 pwszAdaptorName;
    internal IntPtr                 pwszDevicePath;

    public void Dispose()
    {
        VdsPtr.Free(ref pwszDiskAddress);
        VdsPtr.Free(ref pwszName);
        VdsPtr.Free(ref pwszFriendlyName);
        VdsPtr.Free(ref pwszAdaptorName);
        VdsPtr.Free(ref pwszDevicePath);
    }
}
