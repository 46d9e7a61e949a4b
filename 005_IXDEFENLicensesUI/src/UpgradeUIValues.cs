/*
 * Supplies fixed license-screen values for an upgrade and ignores the license: titles come
 * straight from the parameters, the symbol is always unlocked, and purchase, reactivation and
 * continuing are always allowed.
 */
namespace IXDEFEN.Licenses.UI
{
    using IXDEFEN.RocketUI;
    using System;

    public class UpgradeUIValues : ILicenseUIValues
    {
        private readonly ILicenseUIParameters _parameters;

        public UpgradeUIValues(ILicense license, ILicenseUIParameters parameters)
        {
            _parameters = parameters;
        }

        public string Title => _parameters.Title;

        public string SubTitle => _parameters.SubTitle;

        public SymbolType Symbol => SymbolType.Unlock;

        /// <summary>
        /// Never assigned, so Status keeps the enum's zero value and the remaining getter-only
        /// flags stay false or null.
        /// </summary>
        public StatusType Status { get; }

        public DateTime? TrialExpiration { get; }

        public bool CanBeUpgraded { get; }

        public bool CanLicenseBeRenewed { get; }

        public bool CanSupportBeRenewed { get; }

        public bool CanBeReactivated => true;

        public bool CanBePurchased => true;

        public bool CanExecutionContinue => true;

        public bool IsNearExpiration { get; }
    }
}
