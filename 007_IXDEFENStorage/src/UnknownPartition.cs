/*
 * A partition of no more specific kind, built from its disk and VDS properties like any other
 * partition.
 */
using IXDEFEN.Storage.Exceptions;
using IXDEFEN.Storage.Vds;

namespace IXDEFEN.Storage
{
  internal class UnknownPartition:Partition
  {
    internal UnknownPartition(Disk disk, VDS_PARTITION_PROP properties)
        : base(disk, properties)
    { }
  }
}
