/*
 * Mirrors the native second-version disk property record, which adds an offline reason and a
 * location path to the older disk record; Dispose frees its six string pointers through
 * VdsPtr.Free.
 */
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.Storage.Vds;

using Vds.Attributes;

// ReSharper disable once InconsistentNaming
#pragma warning disable CA1815 // Override equals and operator equals on value types
#pragma warning disable IDE0130 // Namespace does not match folder structure
#pragma warning disable format
#pragma warning disable type

[StructLayout(LayoutKind.Sequential)]
internal struct VDS_DISK_PROP2_NATIVE : IDisposable
{
    internal Guid                        id;
    /// <summary>
    /// Enums here use default marshaling, which follows each enum's underlying type, so that type
    /// must match the native field width.
    /// </summary>
    internal DiskStatus                  status;
    internal VDS_DISK_OFFLINE_REASON     OfflineReason;
    internal LUNReserveMode              ReserveMode;
    internal DiskHealth                  health;
    internal DeviceType                  dwDeviceType;
    internal MediaType                   dwMediaType;
    internal ulong                       ullSize;
    internal uint                        ulBytesPerSector;
    internal uint                        ulSectorsPerTrack;
    internal uint                        ulTracksPerCylinder;
    internal VDS_DISK_FLAG               ulFlags;
    internal BusType                     BusType;
    internal PartitionStyle              PartitionStyle;
    internal VDS_DISK_SIGNATURE          Signature;
    /// <summary>
    /// Each pointer tagged CoTaskMem here is one of those that Dispose passes to VdsPtr.Free, so
    /// any new pointer field needs a matching Free call.
    /// </summary>
    [CoTaskMem] internal IntPtr          pwszDiskAddress;
    [CoTaskMem] internal IntPtr          pwszName;//PWSTR
    [CoTaskMem] internal IntPtr          pwszFriendlyName;
    [CoTaskMem] internal IntPtr          pwszAdaptorName;
    [CoTaskMem] internal IntPtr          pwszDevicePath;
    [CoTaskMem] internal IntPtr          pwszLocationPath;

    /// <summary>
    /// Passing by ref lets VdsPtr.Free act on the field itself rather than on a copy.
    /// </summary>
    public void Dispose()
    {
        VdsPtr.Free(ref pwszDiskAddress);
        VdsPtr.Free(ref pwszName);
        VdsPtr.Free(ref pwszFriendlyName);
        VdsPtr.Free(ref pwszAdaptorName);
        VdsPtr.Free(ref pwszDevicePath);
        VdsPtr.Free(ref pwszLocationPath);
    }
}
