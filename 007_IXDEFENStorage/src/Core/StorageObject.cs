/*
 * Binds a storage object to its StorageProvider and hands the provider's original and VDS queues
 * to the base class, which checks queues and raises change events.
 */
namespace IXDEFEN.Storage.Core
{
    internal abstract class StorageObject : PropertyChangedBase, IStorageObject
    {
        protected StorageObject(StorageProvider storageProvider)
            : base(storageProvider.OriginalQueue, storageProvider.VdsQueue)
        {
            StorageProvider = storageProvider;
        }

        public StorageProvider StorageProvider { get; }
    }
}
