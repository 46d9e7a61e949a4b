using System;
using System.IO;
using Caliburn.Micro;
using IXDEFEN.Devices;
using IXDEFEN.Devices.Storage;
using Licenses;
using MainApp.Library;
using MainApp.ViewModels;
using Xunit;
using Resources = MainApp.Properties.Resources;

namespace MacDrive.Tests.DesktopApp
{
    /// <summary>
    /// The main window's licence banner over the licence record a test writes (the licence server
    /// stand-in refuses, so no licence is valid here).
    /// </summary>
    [Collection("LicenseRecord")]
    public class LicenseBannerTests : IDisposable
    {
        /// <summary>
        /// RecordPath is static, so the default is kept here and put back in Dispose.
        /// </summary>
        readonly string _defaultPath = LicenseProvider.RecordPath;
        readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own empty folder and
        /// record.
        /// </summary>
        public LicenseBannerTests()
        {
            Directory.CreateDirectory(_folder);
            LicenseProvider.RecordPath = Path.Combine(_folder, "License.txt");
        }

        public void Dispose()
        {
            LicenseProvider.RecordPath = _defaultPath;
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// With no lines no record file is written, which is the "no licence" case.
        /// </summary>
        static MainContentViewModel Banner(params string[] record)
        {
            if (record.Length > 0)
                File.WriteAllLines(LicenseProvider.RecordPath, record);
            var events = new EventAggregator();
            var windows = new WindowManager();
            // The view model needs a volume service, so a real one over the local devices is built
            // even though only the banner is checked.
            var volumes = new VolumeInfosService(events, new StorageProvider(new LocalDeviceProvider()));
            return new MainContentViewModel(windows, events, volumes, new LicenseService(events, windows));
        }

        [Fact]
        public void AnInactiveOrUnreadableLicenceAsksForAnActiveOne()
        {
            // A missing record and a record whose date does not parse must produce the same
            // banner.
            foreach (var banner in new[] { Banner(), Banner("TrialExpirationDate=not a date") })
            {
                Assert.False(banner.IsLicenseActive);
                Assert.Equal(Resources.LicenseStateInvalid, banner.LicenseStateText);
                Assert.Equal(Resources.LicenseStateNeedActiveSecondary, banner.LicenseStateSecondaryText);
                Assert.Equal(Resources.LicenseActionManage, banner.LicenseActionText);
            }
        }

        [Fact]
        public void AnExpiredLicenceOffersManagingItUnlessItWasAPrerelease()
        {
            var banner = Banner("TrialExpirationDate=2020-01-01T00:00:00Z");
            Assert.Equal(Resources.LicenseStateExpired, banner.LicenseStateText);
            Assert.Equal(Resources.LicenseStateNeedActiveSecondary, banner.LicenseStateSecondaryText);
            Assert.Equal(Resources.LicenseActionManageEllipsis, banner.LicenseActionText);

            // Once a prerelease date has also passed, the banner shows the prerelease text and
            // offers no action.
            banner = Banner("TrialExpirationDate=2020-01-01T00:00:00Z", "PrereleaseExpirationDate=2020-01-01T00:00:00Z");
            Assert.Equal(Resources.LicenseStatePrereleaseSecondary, banner.LicenseStateSecondaryText);
            Assert.Null(banner.LicenseActionText);
        }
    }
}
