/*
 * Partition built for MBR entries of a drive layout; the common entry information goes to
 * Partition.
 */
using IXDEFEN.Devices.Storage.Native;

namespace IXDEFEN.Devices.Storage
{
	internal class MbrPartition : Partition, IMbrPartition
	{
		public MbrPartition(PARTITION_INFORMATION_EX partitionInfo, PARTITION_INFORMATION_MBR mbr)
			: base(partitionInfo)
		{
		}
	}
}
