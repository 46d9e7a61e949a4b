using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using IXDEFEN.Licenses;
using IXDEFEN.Licenses.Flow;
using Licenses;
using Xunit;

namespace MacDrive.Tests.Licenses
{
    /// <summary>
    /// RecordPath is static and shared with the banner tests, so both classes run in one collection
    /// and never in parallel.
    /// </summary>
    [Collection("LicenseRecord")]
    public class LicenseTests : IDisposable
    {
        readonly string _defaultPath = LicenseProvider.RecordPath;
        readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public LicenseTests()
        {
            Directory.CreateDirectory(_folder);
            LicenseProvider.RecordPath = Path.Combine(_folder, "License.txt");
        }

        public void Dispose()
        {
            LicenseProvider.RecordPath = _defaultPath;
            Directory.Delete(_folder, true);
        }

        void Record(params string[] lines) => File.WriteAllLines(LicenseProvider.RecordPath, lines);

        [Fact]
        public async Task OpensRefreshesAndDisposesTheLicence()
        {
            // With no record file the licence opens as Inactive with no serial, no date and no
            // activation.
            using (ILicense license = LicenseProvider.Open())
            {
                Assert.Equal(LicenseState.Inactive, license.State);
                Assert.Null(license.LicenseExpirationDate);
                Assert.Null(license.SerialNumber);
                Assert.False(license.HasBeenActivated);

                var changed = new List<string>();
                license.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                Record("SerialNumber=AAAAA-BBBBB-CCCCC-DDDDD", "HasBeenActivated=true", "LicenseExpirationDate=2020-01-02T03:04:05Z");
                await license.RefreshAsync();

                // The change events follow this order, with State raised last after the fields it
                // depends on.
                Assert.Equal(new[] { "SerialNumber", "LicenseExpirationDate", "HasBeenActivated", "State" }, changed);
                Assert.Equal(LicenseState.Expired, license.State);
                Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), license.LicenseExpirationDate);
                // The date keeps its UTC kind instead of being moved to local time.
                Assert.Equal(DateTimeKind.Utc, license.LicenseExpirationDate.Value.Kind);
            }
        }

        [Fact]
        public async Task ARewrittenRecordReachesAnOpenLicenceWithoutARefresh()
        {
            using (ILicense license = LicenseProvider.Open())
            {
                var expired = new TaskCompletionSource<bool>();
                // The event is awaited, not polled; a rewrite of the record alone must change the
                // state.
                license.PropertyChanged += (s, e) => { if (license.State == LicenseState.Expired) expired.TrySetResult(true); };
                Record("TrialExpirationDate=2020-01-01T00:00:00Z");
                // The record change is given up to 20 s to arrive.
                Assert.Same(expired.Task, await Task.WhenAny(expired.Task, Task.Delay(TimeSpan.FromSeconds(20))));
            }
        }

        [Fact]
        public void ALicenceEndsAtItsGraceDateOrTrialDate()
        {
            // A grace date still ahead keeps a passed licence date from counting as expired;
            // without activation the state is Inactive.
            Record("LicenseExpirationDate=2020-01-01T00:00:00Z", "LicenseExpirationGraceDate=2999-01-01T00:00:00Z");
            Assert.Equal(LicenseState.Inactive, LicenseProvider.Open().State);
            // The grace date does not postpone a passed trial date.
            Record("TrialExpirationDate=2020-01-01T00:00:00Z", "LicenseExpirationGraceDate=2999-01-01T00:00:00Z");
            Assert.Equal(LicenseState.Expired, LicenseProvider.Open().State);
        }

        [Fact]
        public void AnUnreadableRecordMakesOpenThrowAndTryOpenNull()
        {
            // A line without "=" is unreadable: Open throws, while TryOpen returns null.
            Record("SerialNumber");
            Assert.ThrowsAny<Exception>(() => LicenseProvider.Open());
            Assert.Null(LicenseProvider.TryOpen());
        }

        [Fact]
        public async Task TheServerRefusesTheVerifierAndRefreshSoTheStateStays()
        {
            // The record says activated until 2999, yet after the verifier starts and a refresh
            // the state must be Inactive.
            Record("SerialNumber=AAAAA-BBBBB-CCCCC-DDDDD", "HasBeenActivated=true", "LicenseExpirationDate=2999-01-01T00:00:00Z");
            ILicense license = LicenseProvider.Open();
            new LicenseVerifier(license).Start();
            await license.RefreshAsync();
            Assert.Equal(LicenseState.Inactive, license.State);
        }

        [Fact]
        public async Task ActivationIsRefusedAndTheManualPathRefusesAnyActivationID()
        {
            using (var flow = new LicenseFlow(LicenseProvider.Open(), FlowType.Activate))
            {
                Assert.Equal(FlowElement.SerialNumberNotFoundRequest, await flow.NextElementAsync());
                flow.SetProperty("serialNumber", "AAAAA-BBBBB-CCCCC-DDDDD");
                Assert.Equal(FlowElement.ActivateActivityRequest, await flow.NextElementAsync());
                Assert.Equal(FlowElement.ActivateWebRequest, await flow.NextElementAsync());
                // The computer ID is four groups of five hex digits.
                Assert.Matches("^[0-9A-F]{5}(-[0-9A-F]{5}){3}$", (string)flow.GetProperty("computerID"));

                flow.SetProperty("activationID", "EEEEE-FFFFF-GGGGG-HHHHH");
                // A refused activation ID leads back to the web request, clears the ID, and then
                // returns to the activity request.
                Assert.Equal(FlowElement.ActivateWebRequest, await flow.NextElementAsync());
                Assert.Null(flow.GetProperty("activationID"));
                Assert.Equal(FlowElement.ActivateActivityRequest, await flow.NextElementAsync());
            }
        }
    }
}
