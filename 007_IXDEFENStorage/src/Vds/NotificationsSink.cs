using System;

namespace IXDEFEN.Storage.Vds
{
    /// <summary>
    /// Registers a VdsAdviseSink with the provider's disk service from Start until Dispose. Both
    /// run on the VDS queue.
    /// </summary>
    internal class NotificationsSink : IDisposable
    {
        private readonly StorageProvider _storageProvider;
        private readonly VdsAdviseSink _sink;
        private uint? _cookie;

        public NotificationsSink(StorageProvider storageProvider, Action<VDS_NOTIFICATION[]> callback)
        {
            _storageProvider = storageProvider;
            _sink = new VdsAdviseSink(callback);
        }

        public void Start()
        {
            _storageProvider.VdsQueue.VerifyIsInQueue();

            _cookie = _storageProvider.VdsService.Service.Advise(_sink);
        }

        public void Dispose()
        {
            if (_cookie.HasValue)
            {
                _storageProvider.VdsQueue.VerifyIsInQueue();

                _storageProvider.VdsService.Service.Unadvise(_cookie.Value);
                _cookie = null;
            }
        }
    }
}
