/*
 * Storage object backed by a COM object from the Virtual Disk Service. The COM object is disposed
 * together with this object.
 */
using IXDEFEN.Storage.Com;

namespace IXDEFEN.Storage.Core
{
    internal class VdsStorageObject : StorageObject
    {
        protected VdsStorageObject(StorageProvider storageProvider, ComObject vdsObject)
            : base(storageProvider)
        {
            VdsObject = vdsObject;
        }

        public ComObject VdsObject { get; }

        protected override void Dispose(bool disposing)
        {
            // The queue check runs only on the explicit Dispose path, since a finalizer does not
            // run on the VDS queue. The COM object is disposed on both paths.
            if (disposing) StorageProvider.VdsQueue.VerifyIsInQueue();

            VdsObject.Dispose();
        }
    }
}
