/*
 * Mirrors the native provider property record; only the name and version strings are pointers, and
 * Dispose frees both through VdsPtr.Free.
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
internal struct VDS_PROVIDER_PROP_NATIVE : IDisposable
{
    internal Guid                   id;
    internal IntPtr/*PWSTR*/        pwszName;
    internal Guid                   guidVersionId;
    internal IntPtr/*PWSTR*/        pwszVersion;
    internal VDS_PROVIDER_TYPE      type;
    internal VDS_PROVIDER_FLAG      ulFlags;
    internal uint                   ulStripeSizeFlags;
    /// <summary>
    /// This last field is two bytes wide, so the native layout pads the end of the record to its
    /// largest alignment, and sequential layout does the same.
    /// </summary>
    internal ushort                 sRebuildPriority;

    public void Dispose()
    {
        VdsPtr.Free(ref pwszName);
        VdsPtr.Free(ref pwszVersion);
    }
}
