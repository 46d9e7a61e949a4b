/*
 * Partition collection that can also create a partition from an offset, size, type, identifier,
 * name and GPT attributes.
 */
using IXDEFEN.Storage.Core;
using System;
using System.Threading.Tasks;

namespace IXDEFEN.Storage
{
    public interface IPartitionCollection : IStorageObjectCollection<IPartition>
    {
        Task<IPartition> CreateAsync(long startingOffset, long size, Guid type, Guid id, string name, GptPartitionAttributes attributes);
    }
}
