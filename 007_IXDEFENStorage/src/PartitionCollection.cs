/*
 * Holds the partitions of one disk and keeps them in step with VDS. Refresh rebuilds Partition
 * objects from the disk's current partition list and hands them to Merge, keyed by Offset, with
 * arrival and departure callbacks. Arrival and departure notifications simply run a full Refresh,
 * while a modification updates only the partition at the given offset. CreateAsync creates a GPT
 * partition, refreshes the collection and returns the instance found at the offset VDS reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXDEFEN.Storage.Core;
using IXDEFEN.NativeIO;
using IXDEFEN.Storage.Vds;



namespace IXDEFEN.Storage
{
    internal class PartitionCollection : StorageObjectCollection<IPartition>, IPartitionCollection
    {
        private readonly Disk _disk;


        public PartitionCollection(Disk disk) : base(disk.StorageProvider)
        {
            _disk = disk;
        }



        public void Refresh()
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            var currentPartitions = new List<IPartition>();

            // Offline disks and disks whose partition style is Unknown are not queried, so Merge
            // receives an empty list.
            if (_disk.IsOnline && _disk.PartitionStyle != PartitionStyle.Unknown)
            {
                using (var advancedDisk = _disk.VdsObject.QueryInterface<IVdsAdvancedDisk>())
                {
                    advancedDisk.Interface.QueryPartitions(out var ppPartitionProp, out var plNumberOfPartitions);
                    using (new VdsPtr(ppPartitionProp))
                    {
                        // Reads plNumberOfPartitions structs laid out back to back, advancing the
                        // pointer by one struct each time; each struct becomes a new object
                        // through Partition.Get.
                        for (int i = 0; i < plNumberOfPartitions; i++)
                        {
                            var partitionProperties = ppPartitionProp.ReadStruct<VDS_PARTITION_PROP>();
                            var partition = Partition.Get(_disk, partitionProperties);
                            currentPartitions.Add(partition);
                            ppPartitionProp = ppPartitionProp.Add<VDS_PARTITION_PROP>();
                        }
                    }
                }
            }

            Merge(currentPartitions,
                  StorageProvider.InvokePartitionArrived,
                  StorageProvider.InvokePartitionDeparted,
                  p => p.Offset);
        }

        internal bool TryGet(long ullOffset, out Partition partition)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // Linear search by offset; if several entries shared an offset, the first would be
            // returned.
            partition = InternalList.Cast<Partition>()
                                    .Where(p => p.Offset == ullOffset)
                                    .FirstOrDefault();
            return partition != null;
        }

        internal void OnPartitionArrived(long startingOffset)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();
            // startingOffset is not used; the whole list is re-read.
            Refresh();
        }

        internal void OnPartitionDeparted(long offset)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();
            Refresh();
        }

        internal void OnPartitionModified(long offset)
        {
            StorageProvider.VdsQueue.VerifyIsInQueue();

            // Modifications at offsets not in the collection are ignored.
            if (!TryGet(offset, out var partition))
            {
                return;
            }

            partition.OnModified();
        }



        public async Task<IPartition> CreateAsync(long startingOffset, long size, Guid type, Guid id, string name, GptPartitionAttributes attributes)
        {
            return await _disk.StorageProvider.VdsQueue.InvokeAsync(async () =>
            {
                // The parameters are always built in GPT form, whatever the disk's own style.
                var createParameters = new CREATE_PARTITION_PARAMETERS
                {
                    style = PartitionStyle.GPT,
                    partInfo = new CREATE_PARTITION_PARAMETERS_UNION
                    {
                        GptPartInfo = new CREATE_PARTITION_PARAMETERS_GPT
                        {
                            partitionType = type,
                            partitionId = id,
                            attributes = attributes,
                            name = name
                        }
                    }
                };

                using (var advancedDisk = _disk.VdsObject.QueryInterface<IVdsAdvancedDisk>())
                {
                    try
                    {
                        // Awaits completion in VDS; the new partition's offset is taken from the
                        // async output rather than from startingOffset.
                        var asyncOut = await VdsAsync.Wrap(_disk.StorageProvider.VdsQueue, advancedDisk.Interface.CreatePartition((ulong)startingOffset, (ulong) size, ref createParameters)).AsTask();
                        var partitionOffset = asyncOut.parameters.CreatePartition.ullOffset;

                        // Refresh must run first so that the new partition is in the collection
                        // before TryGet looks for it.
                        Refresh();

                        if (!this.TryGet((long)partitionOffset, out var createdPartition))
                        {
                            // Thrown when the refreshed list has no partition at the reported
                            // offset.
                            throw new InvalidOperationException("Partition not found.");
                        }
                        return createdPartition;
                    }
                    catch
                    {
                        throw;
                    }
                }
            });
        }
    }
}
