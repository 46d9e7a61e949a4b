/*
 * Event data naming the partition that a partition event refers to.
 */
namespace IXDEFEN.Storage
{
  public class PartitionEventArgs
  {
    public PartitionEventArgs(IPartition partition)
    {
      Partition = partition;
    }

    public IPartition Partition { get; }
  }
}
