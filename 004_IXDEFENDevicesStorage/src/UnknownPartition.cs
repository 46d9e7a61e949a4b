/*
 * Partition for layout entries whose style is neither GPT nor MBR.
 */
using IXDEFEN.Devices.Storage.Native;

namespace IXDEFEN.Devices.Storage
{
	internal class UnknownPartition : Partition
	{
		public UnknownPartition(PARTITION_INFORMATION_EX partitionInfo)
			: base(partitionInfo)
		{
		}
	}
}
