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
    /// <summary>
    /// PropertyChanged has empty accessors, so this licence never reports a change and its values
    /// stay as set.
    /// </summary>
    class TestLicense : ILicense
    {
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public LicenseState State { get; set; }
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
        public void InactiveAndExpiredLicencesAreLockedAndOfferPurchase()
        {
            var inactive = Values(new TestLicense { State = LicenseState.Inactive });
            Assert.Equal("MacDrive 12 is not yet activated.", inactive.Title);
            Assert.Equal("To use MacDrive 12 and get the latest features and benefits, renew your license now.", inactive.SubTitle);
            Assert.Equal(SymbolType.Lock, inactive.Symbol);
            Assert.True(inactive.CanBePurchased);
            // An inactive licence offers only purchase: it can neither continue nor be
            // reactivated.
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
            // Spaces and dashes are dropped and the rest regrouped in fives; case is kept and a
            // short last group stays short.
            Assert.Equal("abcde-fghij-k", CodeFormatter.Format("abcde fghij k"));
            // Tabs and stray dashes go too; ten characters make exactly two groups, so no dash
            // trails.
            Assert.Equal("ABCDE-FGHIJ", CodeFormatter.Format(" AB-CDEFG\tHIJ- "));
            // Empty input stays empty.
            Assert.Equal("", CodeFormatter.Format(""));
        }
    }
}
