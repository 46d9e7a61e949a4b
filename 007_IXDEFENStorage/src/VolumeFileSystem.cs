/*
 * Takes a one-time snapshot of a volume's file system through two VDS interfaces. IVdsVolumeMF
 * supplies the type, compression flag, allocation counts and label, and IVdsVolumeMF2 supplies the
 * type name. Every value is read in the constructor and never refreshed.
 */
using IXDEFEN.Storage.Com;
using IXDEFEN.Storage.Core;
using IXDEFEN.Storage.Exceptions;
using IXDEFEN.Storage.Native;
using IXDEFEN.NativeIO;
using IXDEFEN.Storage.Vds;
using System;

namespace IXDEFEN.Storage
{
  internal class VolumeFileSystem:IVolumeFileSystem
  {
    public VolumeFileSystem(Volume volume)
    {
      // The interface wrappers and the property block are disposed at the end of these using
      // blocks, after each value has been copied out.
      using(var fileSystem = volume.VdsObject.QueryInterface<IVdsVolumeMF>())
      using(var fileSystemProperties = fileSystem.Interface.GetFileSystemProperties())
      {
        var fileSystemProps = new VDS_FILE_SYSTEM_PROP(fileSystemProperties);
        Type = fileSystemProps.type;
        IsCompressed = fileSystemProps.ulFlags.HasFlag(VDS_FILE_SYSTEM_PROP_FLAG.VDS_FPF_COMPRESSED);
        TotalAllocationUnits = (long)fileSystemProps.ullTotalAllocationUnits;
        AvailableAllocationUnits = (long)fileSystemProps.ullAvailableAllocationUnits;
        AllocationUnitSize = (int)fileSystemProps.ulAllocationUnitSize;
        // Byte sizes are unit count times unit size, with the int widened to long. For example,
        // 1,000 units of 4,096 bytes give 4,096,000.
        TotalSize = TotalAllocationUnits * AllocationUnitSize;
        AvailableSize = AvailableAllocationUnits * AllocationUnitSize;
        Label = fileSystemProps.pwszLabel;
      }
      using(var fileSystem2 = volume.VdsObject.QueryInterface<IVdsVolumeMF2>())
      {
        var namePtr = fileSystem2.Interface.GetFileSystemTypeName();
        try
        {
          Name = namePtr.ReadString();
        }
        finally
        {
          // The native name buffer is freed even if reading it throws.
          VdsPtr.Free(ref namePtr);
        }
      }
    }

    public FileSystemType Type { get; }

    public bool IsCompressed { get; }

    public long TotalAllocationUnits { get; }

    public long AvailableAllocationUnits { get; }

    public int AllocationUnitSize { get; }

    public long TotalSize { get; }

    public long AvailableSize { get; }

    public string Label { get; }

    public string Name { get; }
  }
}
