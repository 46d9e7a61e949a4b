using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IXDEFEN.Devices.Storage;
using IXDEFEN.Jobs.Client;
using IXDEFEN.Telemetry.Client;
using IXDEFEN.Telemetry.Messages;
using Licenses;
using MacDrive.Tests.ApfsPassword;
using MacDriveService.Library;
using Microsoft.Win32;
using Xunit;

namespace MacDrive.Tests.Service
{
    /// <summary>
    /// Tests sharing the static LicenseProvider.RecordPath must not run in parallel.
    /// </summary>
    [Collection("LicenseRecord")]
    public class LicenseForwardingTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can restore the static path.
        /// </summary>
        readonly string _defaultPath = LicenseProvider.RecordPath;
        readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public LicenseForwardingTests()
        {
            Directory.CreateDirectory(_folder);
            // Every test in this class reads and writes its licence record in its own temporary
            // folder.
            LicenseProvider.RecordPath = Path.Combine(_folder, "License.txt");
        }

        public void Dispose()
        {
            LicenseProvider.RecordPath = _defaultPath;
            Directory.Delete(_folder, true);
        }

        [Theory, InlineData(false), InlineData(true)]
        public async Task ALicenceChangeReachesTheDriversButTheRaidDriverNotBesideSoftRaid(bool softRaid)
        {
            var log = DriverLog.Use();
            var softRaidKey = @"SYSTEM\CurrentControlSet\Services\SoftRAID";
            // Writing under HKLM needs administrator rights. The key's presence stands for
            // SoftRAID, and the finally block removes it.
            if (softRaid) Registry.LocalMachine.CreateSubKey(softRaidKey).Dispose();
            try
            {
                using (var service = new LicenseService())
                {
                    // The seconds differ between the two cases, so a log line from one case cannot
                    // match the other's expiry.
                    var trialEnd = new DateTime(2020, 1, 2, 3, 4, softRaid ? 6 : 5, DateTimeKind.Utc);
                    File.WriteAllLines(LicenseProvider.RecordPath, new[] { "TrialExpirationDate=" + trialEnd.ToString("o") });
                    await service.License.RefreshAsync();

                    // LICENSE_INFORMATION: property key, EXPIRED, reserved, 4 bytes of alignment, the trial's end as a file time.
                    string information = Hex(Guid.Parse("5CA19593-0EF3-4095-83E1-31CFE937BABB").ToByteArray()) + "00000000" + "02000000" + "00000000";
                    // The file time as 8 bytes in machine order, little-endian on x86 and x64.
                    string expiry = Hex(BitConverter.GetBytes(trialEnd.ToFileTime()));
                    bool Received(string driver) => File.Exists(log) && File.ReadAllLines(log).Any(line =>
                        line.StartsWith(driver + " 0x00222118 " + information) && line.Substring(driver.Length + 12 + information.Length + 8, 16) == expiry);
                    // The RAID driver is told last, after the other two.
                    for (int i = 0; i < 100 && !Received(softRaid ? @"\\.\MacDriveApfsDriver" : @"\\.\MacDriveRAIDBusDriver"); i++)
                    {
                        Thread.Sleep(50);
                    }
                    // With SoftRAID, the APFS driver is the last one awaited, so this wait leaves
                    // time for a RAID line to appear before its absence is asserted.
                    Thread.Sleep(softRaid ? 200 : 0);
                    Assert.True(Received(@"\\.\MacDrive"));
                    Assert.True(Received(@"\\.\MacDriveApfsDriver"));
                    Assert.Equal(!softRaid, Received(@"\\.\MacDriveRAIDBusDriver"));
                }
            }
            finally
            {
                if (softRaid) Registry.LocalMachine.DeleteSubKeyTree(softRaidKey);
            }
        }

        [Fact]
        public async Task ALicenceWithNoDatesReachesTheDriversAsUnknownWithNoExpiry()
        {
            var log = DriverLog.Use();
            using (var service = new LicenseService())
            {
                File.WriteAllLines(LicenseProvider.RecordPath, new[] { "HasBeenActivated=true" });
                await service.License.RefreshAsync();

                // LICENSE_INFORMATION: property key, UNKNOWN, reserved, 4 bytes of alignment, expiry 0.
                string information = Hex(Guid.Parse("5CA19593-0EF3-4095-83E1-31CFE937BABB").ToByteArray()) + "00000000" + "00000000" + "00000000";
                bool Received() => File.Exists(log) && File.ReadAllLines(log).Any(line =>
                    line.StartsWith(@"\\.\MacDrive 0x00222118 " + information) && line.Substring(12 + 12 + information.Length + 8, 16) == "0000000000000000");
                for (int i = 0; i < 100 && !Received(); i++)
                {
                    Thread.Sleep(50);
                }
                Assert.True(Received());
            }
        }

        /// <summary>
        /// Upper-case hex without separators, e.g. { 0x0A, 0xFF } gives "0AFF".
        /// </summary>
        static string Hex(byte[] bytes) => BitConverter.ToString(bytes).Replace("-", "");
    }

    public class ServiceTests
    {
        [Fact]
        public async Task TheServiceStartsItsPartsAndStopsThem()
        {
            // Starting and then disposing must stop every part without hanging.
            using (var services = new BackgroundServices())
            {
                services.Start();
            }

            // The worker beside the service takes the telemetry jobs; here it stops at its platform rule, and the job fails.
            using (var client = JobsClientFactory.CreateJobsClient())
            {
                var job = client.Job(new SendEvent { EventName = "Service started" }).Start();
                // Any exception type is accepted, since only the failure matters.
                await Assert.ThrowsAnyAsync<Exception>(() => job.Task);
            }
        }

        /// <summary>
        /// Records the event's properties and ignores metrics.
        /// </summary>
        class Telemetry : ITelemetryService, ITelemetryEvent
        {
            public readonly Dictionary<string, string> Properties = new Dictionary<string, string>();
            public readonly TaskCompletionSource<string> Sent = new TaskCompletionSource<string>();

            public Task SendEventAsync(string name, Action<ITelemetryEvent> callback)
            {
                callback(this);
                // SetResult throws on a second call, so this fake takes exactly one event.
                Sent.SetResult(name);
                return Task.CompletedTask;
            }

            public ITelemetryEvent AddProperty(string key, string value) { Properties[key] = value; return this; }

            public ITelemetryEvent AddMetric(string key, double value) => this;
        }

        /// <summary>
        /// Serves as both the provider and its volume collection. Its events are never raised.
        /// </summary>
        class Storage : IStorageProvider, IVolumesCollection
        {
            public List<IVolume> List = new List<IVolume>();
            public IDisksCollection Disks => null;
            public IVolumesCollection Volumes => this;
            public IEnumerator<IVolume> GetEnumerator() => List.GetEnumerator();
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
            public void Start() { }
            public void Refresh() { }
            public void Dispose() { }
#pragma warning disable CS0067
            public event EventHandler<DiskEventArgs> DiskArrived, DiskDeparted, DiskLayoutChanged;
            public event EventHandler<VolumeEventArgs> VolumeArrived, VolumeDeparted, VolumeChanged, VolumeMountPointsChanged, VolumeSizeChanged;
#pragma warning restore CS0067
        }

        [Fact]
        public async Task AMacVolumeIsReportedWithItsFormatSizeAndNoLicenceFactsWithoutALicence()
        {
            var storage = new Storage();
            // The NTFS volume must be skipped, and only the HFS+ one reported.
            storage.List.Add(new ApfsPassword.Volume { FileSystemName = "NTFS" });
            // 5L << 30 = 5,368,709,120 bytes, which the tracker reports as "4 GB".
            storage.List.Add(new ApfsPassword.Volume { FileSystemName = "HFS+", TotalCapacity = 5L << 30, GuidPath = @"\\?\Volume{00000000-0000-0000-0000-000000000002}\" });
            var telemetry = new Telemetry();
            // No licence is given, so no licence properties may be added.
            new MountUsageTracking(storage, telemetry, null).Start();

            // Waits at most 5 s. WhenAny returns the delay task if nothing was sent.
            Assert.Same(telemetry.Sent.Task, await Task.WhenAny(telemetry.Sent.Task, Task.Delay(5000)));
            Assert.Equal("Volume mounted", telemetry.Sent.Task.Result);
            // Exactly these two properties, with nothing about a licence.
            Assert.Equal(new Dictionary<string, string> { ["Volume: Format"] = "HFS+", ["Volume: Approximate size"] = "4 GB" }, telemetry.Properties);
        }
    }
}
