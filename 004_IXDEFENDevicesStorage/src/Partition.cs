using IXDEFEN.Devices.Storage.Native;

namespace IXDEFEN.Devices.Storage
{
	/// <summary>
	/// One entry of a disk's drive layout: the information common to every partition style.
	/// </summary>
	internal abstract class Partition : IPartition
	{
		protected Partition(PARTITION_INFORMATION_EX partitionInfo)
		{
			PartitionStyle = partitionInfo.PartitionStyle;
			PartitionNumber = (int)partitionInfo.PartitionNumber;
			Offset = partitionInfo.StartingOffset;
			Size = partitionInfo.PartitionLength;
		}

		public PartitionStyle PartitionStyle { get; }

		public int PartitionNumber { get; }

		public long Offset { get; }

		public long Size { get; }
	}
}
