/*
 * Keeps virtual disks found by the virtual disk check online and writable. The constructor builds
 * a storage provider on a background thread that then runs a dispatcher loop, and waits until the
 * provider exists. Start starts the provider and passes every current disk to the same handler
 * used for later arrivals. The handler ignores other disks and does not await its requests.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using IXDEFEN.Core;
using IXDEFEN.Devices;
using IXDEFEN.Storage;

namespace MacDriveService.Library
{
    internal class VirtualDiskMountHelper : Disposable
    {
        private readonly IStorageProvider _storageProvider;

        public VirtualDiskMountHelper()
        {
            // The provider raises its events through the dispatcher of the thread that builds it. A
            // service thread never runs one, so the provider is built on a thread that does.
            var provider = new TaskCompletionSource<IStorageProvider>();
            new Thread(() =>
            {
                try { provider.SetResult(new StorageProvider()); }
                catch (Exception exception) { provider.SetException(exception); }
                Dispatcher.Run();
            }) { IsBackground = true }.Start();
            // Blocks until the thread has built the provider. A constructor failure comes back
            // through Result as an AggregateException.
            _storageProvider = provider.Task.Result;
            _storageProvider.DiskArrived += OnDiskArrived;
        }

        protected override void Dispose(bool disposing)
        {
            _storageProvider.DiskArrived -= OnDiskArrived;
            ((IDisposable)_storageProvider).Dispose();
        }

        /// <summary>
        /// The provider is started before Disks is read, so the enumeration sees the disks the
        /// started provider reports.
        /// </summary>
        public void Start()
        {
            _storageProvider.Start();
            foreach (IDisk disk in _storageProvider.Disks)
            {
                OnDiskArrived(disk);
            }
        }

        public static bool IsSoftRAIDVirtualDisk(IDisk disk)
        {
            return disk.DiskInterface.Device.IsSoftRAIDVirtualDisk();
        }

        private void OnDiskArrived(object sender, DiskEventArgs e)
        {
            OnDiskArrived(e.Disk);
        }

        /// <summary>
        /// Any exception thrown while starting these calls is discarded, so Start's loop goes on to
        /// the next disk.
        /// </summary>
        private void OnDiskArrived(IDisk disk)
        {
            if (!IsSoftRAIDVirtualDisk(disk))
            {
                return;
            }

            try
            {
                if (!disk.IsOnline)
                {
                    disk.SetOnlineAsync(true);
                }

                if (disk.IsReadOnly)
                {
                    disk.SetReadOnlyAsync(false);
                }
            }
            catch
            {
            }
        }
    }
}
