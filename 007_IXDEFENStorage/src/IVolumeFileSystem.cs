/*
 * Read-only view of a volume's file system: compression, capacity counted in allocation units and
 * in bytes, label and name.
 */
using System;

namespace IXDEFEN.Storage
{
    public interface IVolumeFileSystem
    {
        bool IsCompressed { get; }
        long TotalAllocationUnits { get; }
        long AvailableAllocationUnits { get; }
        Int32 AllocationUnitSize { get; }
        long TotalSize { get; }
        long AvailableSize { get; }
        string Label { get; }
        string Name { get; }
    }
}
