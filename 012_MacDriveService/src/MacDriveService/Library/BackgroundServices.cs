/*
 * Builds and owns the service's background components and starts and stops them together. One jobs
 * client feeds telemetry, one license instance is shared by telemetry and mount tracking, and one
 * device provider backs the storage provider used for mount tracking. The virtual disk helper
 * creates its own storage provider. Start and Dispose call the parts in roughly opposite orders.
 */
using System;
using MacDrive;
using IXDEFEN.Core;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using IXDEFEN.Jobs.Client;
using IXDEFEN.Telemetry.Client;
using TelemetryLibrary;

namespace MacDriveService.Library
{
    internal class BackgroundServices : Disposable
    {
        private readonly IJobsClient _workerApp;
        private readonly LicenseService _licenseService;
        private readonly TelemetryService _telemetry;
        private readonly IDeviceProvider _deviceProvider;
        private readonly IStorageProvider _storageProvider;
        private readonly MountUsageTracking _mountUsageTracking;
        private readonly VirtualDiskMountHelper _virtualDiskMountHelper;

        /// <summary>
        /// The license service is created before telemetry and mount tracking because both receive
        /// its License, which is null when the license could not be opened.
        /// </summary>
        public BackgroundServices()
        {
            _workerApp = JobsClientFactory.CreateJobsClient();
            _licenseService = new LicenseService();
            _telemetry = new TelemetryService(_workerApp, _licenseService.License);
            _deviceProvider = new LocalDeviceProvider();
            _storageProvider = new StorageProvider(_deviceProvider);
            _mountUsageTracking = new MountUsageTracking(_storageProvider, _telemetry, _licenseService.License);
            _virtualDiskMountHelper = new VirtualDiskMountHelper();
        }

        /// <summary>
        /// The device provider starts before the storage provider built on it. The telemetry task
        /// is not awaited, so Start continues without waiting for the event to be sent.
        /// </summary>
        public void Start()
        {
            ((IStartable)_deviceProvider).Start();
            ((IStartable)_storageProvider).Start();
            _licenseService.Start();
            ((ITelemetryService)_telemetry).SendEventAsync("Service started");
            _mountUsageTracking.Start();
            _virtualDiskMountHelper.Start();
        }

        /// <summary>
        /// Parts are disposed roughly in reverse of construction, ending with the jobs client that
        /// telemetry was built on.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            _virtualDiskMountHelper?.Dispose();
            _mountUsageTracking.Dispose();
            _licenseService.Dispose();
            ((IDisposable)_storageProvider).Dispose();
            ((IDisposable)_deviceProvider).Dispose();
            ((IDisposable)_workerApp)?.Dispose();
        }
    }
}
