/*
 * Sends a telemetry event for each Mac volume that is present at start or mounted later. The
 * constructor subscribes to the storage provider's arrival event, and Start walks the volumes
 * already known on a thread-pool thread. Both paths go through the same handler. The handler
 * traces every volume, then checks the volume type on another pool thread and reports only Mac
 * volumes. Each event carries the file system name, the approximate size, and license facts when a
 * license is present.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using MacDrive;
using IXDEFEN.Core;
using IXDEFEN.Devices.Storage;
using IXDEFEN.Licenses;
using IXDEFEN.Telemetry.Client;

namespace MacDriveService.Library
{
    internal class MountUsageTracking : Disposable
    {
        private readonly IStorageProvider _storageProvider;
        private readonly ITelemetryService _telemetry;
        private readonly ILicense _license;

        /// <summary>
        /// The arrival handler is attached here, so volumes that arrive before Start are already
        /// reported.
        /// </summary>
        public MountUsageTracking(IStorageProvider storageProvider, ITelemetryService telemetry, ILicense license)
        {
            _storageProvider = storageProvider;
            _telemetry = telemetry;
            _storageProvider.VolumeArrived += (s, e) => OnVolumeArrived(e.Volume);
            _license = license;
        }

        protected override void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Returns at once. Existing volumes are processed in the background.
        /// </summary>
        internal void Start()
        {
            Task.Run(() => ProcessExistingVolumes());
        }

        private void ProcessExistingVolumes()
        {
            foreach (IVolume volume in _storageProvider.Volumes)
            {
                OnVolumeArrived(volume);
            }
        }

        /// <summary>
        /// The trace line is written on the calling thread for every volume, Mac or not. The type
        /// check and event run on a pool thread, so a slow check does not hold up the provider's
        /// event.
        /// </summary>
        private void OnVolumeArrived(IVolume volume)
        {
            Trace.WriteLine("Mount detected: " + volume.GuidPath);
            Task.Run(() =>
            {
                if (volume.IsMacVolume())
                {
                    MacVolume.FromVolumeInfo(volume);
                    // The activated and trial flags can only be true for a Valid license. Size is
                    // sent rounded to approximate GB. Without a license no license facts are sent.
                    _telemetry.SendEventAsync("Volume mounted", @event =>
                    {
                        @event.AddProperty("Volume: Format", volume.FileSystemName)
                            .AddProperty("Volume: Approximate size", ValueHelper.ApproximateSizeInGB(volume.TotalCapacity));
                        // For example, a Valid license with a trial expiration date reports Is
                        // trial as true. The same date under an Expired license reports false.
                        if (_license != null)
                        {
                            @event.AddProperty("License: State", _license.State.ToString())
                                .AddProperty("License: Is activated",
                                    _license.State == LicenseState.Valid && _license.HasBeenActivated)
                                .AddProperty("License: Is trial",
                                    _license.State == LicenseState.Valid && _license.TrialExpirationDate.HasValue);
                        }
                    });
                }
            });
        }
    }
}
