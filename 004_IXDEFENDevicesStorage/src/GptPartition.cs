/*
 * Partition built for GPT entries of a drive layout; the common entry information goes to
 * Partition.
 */
using IXDEFEN.Devices.Storage.Native;

namespace IXDEFEN.Devices.Storage
{
	internal class GptPartition : Partition, IGptPartition
	{
		public GptPartition(PARTITION_INFORMATION_EX partitionInfo, PARTITION_INFORMATION_GPT gpt)
			: base(partitionInfo)
		{
		}
	}
}
