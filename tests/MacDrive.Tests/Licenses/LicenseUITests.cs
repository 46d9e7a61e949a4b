using System;
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;
using IXDEFEN.Licenses;
using IXDEFEN.Licenses.Flow;
using IXDEFEN.Licenses.UI;
using IXDEFEN.Licenses.UI.Library;
using IXDEFEN.RocketUI;
using Xunit;

namespace MacDrive.Tests.Licenses
{
    class TestLicense : ILicense
    {
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public LicenseState State { get; set; } = LicenseState.Valid;
        public DateTime? TrialExpirationDate { get; set; }
        public DateTime? LicenseExpirationDate { get; set; }
        public DateTime? LicenseExpirationGraceDate { get; set; }
        public DateTime? SupportExpirationDate { get; set; }
        public DateTime? PrereleaseExpirationDate { get; set; }
        public bool HasBeenActivated { get; set; }
        public bool SubscriptionWillRenewAutomatically { get; set; }
        public string SerialNumber { get; set; }
        public string ActiveFeatures { get; set; }
        public string Path { get; set; }
        public Task RefreshAsync() => Task.CompletedTask;
        public void Dispose() { }
    }

    public class LicenseUIValuesTests
    {
        static LicenseUIValues Values(TestLicense license)
            => new LicenseUIValues(license, new global::Licenses.LicenseUIParameters(license, global::Licenses.LicenseUIIntent.RegisterLicense));

        [Fact]
        public void TrialAndLicenceCountDownInWholeDays()
        {
            var trial = Values(new TestLicense { TrialExpirationDate = DateTime.Now.AddDays(5.5) });
            Assert.Equal("MacDrive 12 expires in 5 days", trial.Title);
            Assert.Equal(StatusType.Normal, trial.Status);
            Assert.Equal(SymbolType.Unlock, trial.Symbol);

            var expiry = DateTime.Now.AddDays(10.5);
            var licence = Values(new TestLicense { LicenseExpirationDate = expiry });
            Assert.Equal("MacDrive 12 expires in 10 days", licence.Title);
            Assert.Equal(string.Format("You need to have an active subscription after {0} in order to access the newest features and benefits of MacDrive 12.", expiry), licence.SubTitle);
            Assert.Equal(StatusType.Warning, licence.Status);
            Assert.True(licence.CanLicenseBeRenewed && licence.IsNearExpiration);

            Assert.Equal("MacDrive 12 expires in less than a day", Values(new TestLicense { LicenseExpirationDate = DateTime.Now.AddHours(30) }).Title);
        }

        [Fact]
        public void FarExpiryIsActiveAndAutomaticRenewalIsAnnounced()
        {
            var expiry = DateTime.Now.AddDays(100);
            var values = Values(new TestLicense { LicenseExpirationDate = expiry });
            Assert.Equal("MacDrive 12 is active", values.Title);
            Assert.Equal(string.Format("MacDrive 12 and updates will expire on {0}", expiry), values.SubTitle);
            Assert.Equal(StatusType.Active, values.Status);
            Assert.False(values.CanLicenseBeRenewed || values.IsNearExpiration);

            Assert.Equal(string.Format("Renews automatically on {0}", expiry),
                Values(new TestLicense { LicenseExpirationDate = expiry, SubscriptionWillRenewAutomatically = true }).SubTitle);
        }

        [Fact]
        public void GraceCountsToItsEndAndOffersRenewal()
        {
            var values = Values(new TestLicense { LicenseExpirationDate = DateTime.UtcNow.AddDays(-1), LicenseExpirationGraceDate = DateTime.Now.AddDays(3.5) });
            Assert.Equal("License has expired", values.Title);
            Assert.Equal("Your license expires in 3 days. Renew Now", values.SubTitle);
            Assert.Equal(StatusType.Error, values.Status);
            Assert.True(values.CanLicenseBeRenewed && values.CanBeReactivated);
        }

        [Fact]
        public void SupportDatesCountOnlyOnceActivated()
        {
            var support = DateTime.Now.AddDays(100);
            Assert.Equal(string.Format("Support and updates will expire on {0}", support),
                Values(new TestLicense { HasBeenActivated = true, SupportExpirationDate = support }).SubTitle);

            var soon = Values(new TestLicense { HasBeenActivated = true, SupportExpirationDate = DateTime.Now.AddDays(5.5) });
            Assert.Equal("Support and updates will expire in 5", soon.Title);
            Assert.True(soon.CanSupportBeRenewed);
            Assert.Equal(StatusType.Warning, soon.Status);

            Assert.Null(Values(new TestLicense { SupportExpirationDate = DateTime.Now.AddDays(5.5) }).SubTitle);
        }

        [Fact]
        public void InactiveAndExpiredLicencesAreLockedAndOfferPurchase()
        {
            var inactive = Values(new TestLicense { State = LicenseState.Inactive });
            Assert.Equal("MacDrive 12 is not yet activated.", inactive.Title);
            Assert.Equal("To use MacDrive 12 and get the latest features and benefits, renew your license now.", inactive.SubTitle);
            Assert.Equal(SymbolType.Lock, inactive.Symbol);
            Assert.True(inactive.CanBePurchased);
            Assert.False(inactive.CanExecutionContinue || inactive.CanBeReactivated);

            var expired = Values(new TestLicense { State = LicenseState.Expired, HasBeenActivated = true });
            Assert.Equal("License has expired", expired.Title);
            Assert.True(expired.CanLicenseBeRenewed && expired.CanBePurchased);
        }
    }

    public class DeactivationFlowTests
    {
        [Fact]
        public async Task TheLicenceServerRefusesADeactivation()
        {
            using (var flow = new LicenseFlow(new TestLicense { SerialNumber = "ABCDE-FGHIJ-KLMNO-PQRST" }, FlowType.Deactivate))
                await Assert.ThrowsAsync<WebException>(() => flow.NextElementAsync());
        }
    }

    public class CodeFormatterTests
    {
        [Fact]
        public void RegroupsInFivesWithoutATrailingDash()
        {
            Assert.Equal("abcde-fghij-k", CodeFormatter.Format("abcde fghij k"));
            Assert.Equal("ABCDE-FGHIJ", CodeFormatter.Format(" AB-CDEFG\tHIJ- "));
            Assert.Equal("", CodeFormatter.Format(""));
        }
    }
}
