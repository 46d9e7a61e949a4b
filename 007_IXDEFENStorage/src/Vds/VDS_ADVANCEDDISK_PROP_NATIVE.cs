/*
 * Mirrors the native advanced-disk property record field for field, so it can be marshaled
 * straight from native memory; Dispose releases each string pointer through VdsPtr.Free and leaves
 * the numeric, enum and signature fields as they are.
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
internal struct VDS_ADVANCEDDISK_PROP_NATIVE : IDisposable
{
    /// <summary>
    /// Order and types must match the native layout exactly, because sequential layout places each
    /// field by its position.
    /// </summary>
    internal IntPtr                     pwszId;
    internal IntPtr                     pwszPathname;
    internal IntPtr                     pwszLocation;                   
    internal IntPtr                     pwszFriendlyName;
    internal IntPtr                     pswzIdentifier;
    /// <summary>
    /// A two-byte field is followed by a four-byte one, so the marshaler inserts padding here just
    /// as the native layout does.
    /// </summary>
    internal ushort/*VDS_STORAGE_IDENTIFIER_CODE_SET*/ usIdentifierFormat;
    internal uint                       ulNumber;
    internal IntPtr                     pwszSerialNumber;
    internal IntPtr                     pwszFirmwareVersion;
    internal IntPtr                     pwszManufacturer;
    internal IntPtr                     pwszModel;
    internal ulong                      ullTotalSize;
    internal ulong                      ullAllocatedSize;
    internal uint                       ulLogicalSectorSize;
    internal uint                       ulPhysicalSectorSize;
    internal uint                       ulPartitionCount;
    /// <summary>
    /// These enums are forced to four-byte integers to match the native enum size.
    /// </summary>
    [MarshalAs(UnmanagedType.I4)]internal DiskStatus status;
    [MarshalAs(UnmanagedType.I4)]internal DiskHealth health;
    [MarshalAs(UnmanagedType.I4)]internal BusType BusType;
    [MarshalAs(UnmanagedType.I4)]internal PartitionStyle PartitionStyle;
    internal VDS_DISK_SIGNATURE         Signature;
    internal VDS_DISK_FLAG              ulFlags;
    internal DeviceType                 dwDeviceType; 

    /// <summary>
    /// A copy of this struct holds the same pointers, so only one copy should be disposed.
    /// </summary>
    public void Dispose()
    {
        VdsPtr.Free(ref pwszId);
        VdsPtr.Free(ref pwszPathname);
        VdsPtr.Free(ref pwszLocation);
        VdsPtr.Free(ref pwszFriendlyName);
        VdsPtr.Free(ref pswzIdentifier);
        VdsPtr.Free(ref pwszSerialNumber);
        VdsPtr.Free(ref pwszFirmwareVersion);
        VdsPtr.Free(ref pwszManufacturer);
        VdsPtr.Free(ref pwszModel);
    }
}
