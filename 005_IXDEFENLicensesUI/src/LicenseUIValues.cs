/*
 * Turns one license and a set of UI parameters into the values a license screen shows: a lock
 * symbol, a status level, a title and subtitle, and flags for which actions (purchase, renew,
 * upgrade, continue) apply. Private properties convert the trial, support and license expiration
 * dates into whole-day counts and into "expiring", "soon" or "in grace" checks. The public
 * properties combine these with the license state and the parameters' blocked flag. Nothing is
 * cached: every getter reads the license and the clock again, so two reads can differ across a day
 * boundary. A title or subtitle supplied by the parameters overrides the generated text.
 */
namespace IXDEFEN.Licenses.UI
{
    using IXDEFEN.Licenses.UI.Properties;
    using IXDEFEN.RocketUI;
    using System;
    using System.Windows.Controls;

    public class LicenseUIValues : ILicenseUIValues
    {
        private readonly ILicense _license;
        private readonly ILicenseUIParameters _parameters;

        public LicenseUIValues(ILicense license, ILicenseUIParameters parameters)
        {
            _license = license;
            _parameters = parameters;
        }

        private int? DaysUntilTrialExpiration
        {
            get
            {
                if (_license.TrialExpirationDate != null)
                {
                    // Math.Floor rounds toward negative infinity, so 27.6 days left gives 27, 0.4
                    // days left gives 0, and a date 0.3 days in the past gives -1 rather than 0.
                    return (int)Math.Floor((_license.TrialExpirationDate.Value - DateTime.Now).TotalDays);
                }

                return null;
            }
        }

        /// <summary>
        /// True whenever a trial date exists, however far away; Status uses its negation to pick
        /// Active for licenses without a trial.
        /// </summary>
        private bool IsTrialExpiring => DaysUntilTrialExpiration != null;

        /// <summary>
        /// Has only an upper bound, so a trial date already passed (a negative count) also counts
        /// as soon.
        /// </summary>
        private bool IsTrialExpiringSoon => (DaysUntilTrialExpiration != null) && (DaysUntilTrialExpiration <= 28);

        private DateTime? SupportExpiration
        {
            get
            {
                // Support dates are ignored until the license has been activated, so an
                // unactivated license never reports support as expiring.
                if (_license.HasBeenActivated)
                {
                    return _license.SupportExpirationDate;
                }

                return null;
            }
        }

        private int? DaysUntilSupportExpiration
        {
            get
            {
                if (SupportExpiration != null)
                {
                    // Same floor rule as the trial count; null whenever SupportExpiration is null.
                    return (int?)Math.Floor((SupportExpiration.Value - DateTime.Now).TotalDays);
                }

                return null;
            }
        }

        private bool IsSupportExpiring => DaysUntilSupportExpiration != null;

        /// <summary>
        /// Only an upper bound: a support date already in the past gives a negative count, which is
        /// still &lt;= 28 and so counts as expiring soon.
        /// </summary>
        private bool IsSupportExpiringSoon => (IsSupportExpiring) && (DaysUntilSupportExpiration <= 28);

        private int? DaysUntilLicenseExpiration
        {
            get
            {
                if (_license.LicenseExpirationDate != null)
                {
                    return (int)Math.Floor((_license.LicenseExpirationDate.Value - DateTime.Now).TotalDays);
                }

                return null;
            }
        }

        private int? DaysUntilLicenseGraceExpiration
        {
            get
            {
                if (_license.LicenseExpirationGraceDate != null)
                {
                    return (int)Math.Floor((_license.LicenseExpirationGraceDate.Value - DateTime.Now).TotalDays);
                }

                return null;
            }
        }

        /// <summary>
        /// Checks only that a date exists, not how near it is; Title and SubTitle use it to pick
        /// the license-date branch before looking at support or trial.
        /// </summary>
        private bool IsLicenseExpiring => _license.LicenseExpirationDate != null;

        /// <summary>
        /// The window is 0 to 28 whole days inclusive; with no date both lifted comparisons against
        /// null are false, and a passed date (negative count) is also false. Example: 28.9 days
        /// floors to 28, true; 29.0 gives 29, false.
        /// </summary>
        private bool IsLicenseExpiringSoon => (DaysUntilLicenseExpiration >= 0) && (DaysUntilLicenseExpiration <= 28);

        private bool IsLicenseInExpiringGrace
        {
            get
            {
                if ((_license.LicenseExpirationDate != null) && (_license.LicenseExpirationGraceDate != null))
                {
                    // Needs both dates and is true only strictly between the expiration and grace
                    // dates, so either boundary instant gives false.
                    return (DateTime.UtcNow > _license.LicenseExpirationDate) && (DateTime.UtcNow < _license.LicenseExpirationGraceDate);
                }

                return false;
            }
        }

        public SymbolType Symbol
        {
            get
            {
                // A blocked parameter set forces the lock before the license state is looked at.
                if (_parameters.IsBlocked)
                {
                    return SymbolType.Lock;
                }

                if (_license.State != LicenseState.Valid)
                {
                    return SymbolType.Lock;
                }

                return SymbolType.Unlock;
            }
        }

        public StatusType Status
        {
            get
            {
                // Checks run in priority order and the first match wins: blocked, then the grace
                // period (which can hold while State is still Valid), then any non-Valid state,
                // all giving Error.
                if (_parameters.IsBlocked)
                {
                    return StatusType.Error;
                }

                if (IsLicenseInExpiringGrace)
                {
                    return StatusType.Error;
                }

                if (_license.State != LicenseState.Valid)
                {
                    return StatusType.Error;
                }

                // Only Valid licenses outside grace reach here; a license or support date inside
                // its soon window gives Warning.
                if (IsLicenseExpiringSoon || IsSupportExpiringSoon)
                {
                    return StatusType.Warning;
                }

                // Without a trial date the license reads as Active; a license with a trial date
                // falls through to Normal.
                if (!IsTrialExpiring)
                {
                    return StatusType.Active;
                }

                return StatusType.Normal;
            }
        }

        /// <summary>
        /// Upgrading is offered exactly when the parameters supply a title for the upgrade action.
        /// </summary>
        public bool CanBeUpgraded => _parameters.UpgradeActionTitle != null;

        public bool CanLicenseBeRenewed
        {
            get
            {
                switch (_license.State)
                {
                    case LicenseState.Expired:
                        // An expired license is renewable only if it was activated at some point.
                        return _license.HasBeenActivated;
                    case LicenseState.Valid:
                        // active may has LicenseExpirationDate for subscriptions.
                        return (IsLicenseExpiringSoon || IsLicenseInExpiringGrace);
                    case LicenseState.LimitedFunctionality:
                        // Limited functionality is always renewable; states without a case fall
                        // through to false.
                        return true;
                }

                return false;
            }
        }

        public bool CanSupportBeRenewed => _license.State == LicenseState.Valid && IsSupportExpiringSoon;

        public bool CanBeReactivated => CanBeUpgraded || CanLicenseBeRenewed;

        /// <summary>
        /// True for a never-activated license in any state, and for an activated one that is
        /// neither Valid nor LimitedFunctionality.
        /// </summary>
        public bool CanBePurchased => !_license.HasBeenActivated || (_license.State != LicenseState.Valid && _license.State != LicenseState.LimitedFunctionality);

        /// <summary>
        /// True only for Valid and LimitedFunctionality; Inactive, Expired and any other state give
        /// false.
        /// </summary>
        public bool CanExecutionContinue => _license.State == LicenseState.Valid || _license.State == LicenseState.LimitedFunctionality;

        public bool IsNearExpiration
        {
            get
            {
                if (_license.LicenseExpirationDate != null)
                {
                    // Unlike the floored counts, this compares raw fractional days and has no
                    // lower bound, so a date already past also reports near expiration.
                    return (_license.LicenseExpirationDate.Value - DateTime.Now).TotalDays <= 28;
                }

                return false;
            }
        }

        public string Title
        {
            get
            {
                // A supplied title wins over all generated text, whatever the state.
                if (_parameters.Title != null)
                {
                    return _parameters.Title;
                }

                switch (_license.State)
                {
                    case LicenseState.Inactive:
                        return string.Format(Resources.LicenseIsNotActive, _parameters.ProductName);
                    case LicenseState.Expired:
                    case LicenseState.LimitedFunctionality:
                        return string.Format(Resources.LicenseHasExpired, _parameters.LicenseName);
                    case LicenseState.Valid:
                        // Within Valid, a license date takes precedence over support, and support
                        // over trial; only the first one present drives the title.
                        if (IsLicenseExpiring)
                        {
                            // During grace the title reads as expired even though the state is
                            // still Valid.
                            if (IsLicenseInExpiringGrace)
                            {
                                return string.Format(Resources.LicenseHasExpired, _parameters.LicenseName);
                            }

                            if (!IsLicenseExpiringSoon)
                            {
                                return string.Format(Resources.LicenseIsActive, _parameters.LicenseName);
                            }

                            // The day count is the second format argument; a count of 0 or 1 picks
                            // the less-than-a-day text, e.g. 0.7 days left floors to 0.
                            return string.Format(DaysUntilLicenseExpiration <= 1 ? Resources.LicenseWillExpireLessThanADay : Resources.LicenseWillExpireInDays, _parameters.LicenseName, DaysUntilLicenseExpiration);
                        }
                        else if (IsSupportExpiring)
                        {
                            if (!IsSupportExpiringSoon)
                            {
                                return string.Format(Resources.LicenseIsActive, _parameters.LicenseName);
                            }

                            // Here only a count of exactly 1 picks the less-than-a-day text, so 0
                            // or a negative count uses the in-days text with that number.
                            return string.Format(DaysUntilSupportExpiration == 1 ? Resources.SupportAndUpdatesWillExpireInLessThanADay : Resources.SupportAndUpdatesWillExpireInDays, _parameters.LicenseName, DaysUntilSupportExpiration);
                        }
                        else if (_license.TrialExpirationDate != null)
                        {
                            // The trial branch follows the same rule: only exactly 1 uses the
                            // less-than-a-day text.
                            return string.Format(DaysUntilTrialExpiration == 1 ? Resources.LicenseWillExpireLessThanADay : Resources.LicenseWillExpireInDays, _parameters.LicenseName, DaysUntilTrialExpiration);
                        }
                        else
                        {
                            return _parameters.Title ?? string.Format(Resources.LicenseIsActive, _parameters.LicenseName);
                        }
                }

                // States without their own case fall through to the not-valid text with the
                // product name.
                return string.Format(Resources.LicenseIsNotValid, _parameters.ProductName);
            }
        }

        public string SubTitle
        {
            get
            {
                if (_parameters.SubTitle != null)
                {
                    // A supplied subtitle wins over all generated text, whatever the state.
                    return _parameters.SubTitle;
                }

                switch (_license.State)
                {
                    case LicenseState.Inactive:
                        return string.Format(Resources.LicenseRequired, _parameters.ProductName);
                    case LicenseState.Expired:
                        return string.Format(Resources.LicenseRequired, _parameters.ProductName);
                    case LicenseState.Valid:
                        if (IsLicenseInExpiringGrace)
                        {
                            // Grace days are counted to the grace date, not the expiration date;
                            // any count other than exactly 1 uses the in-days text.
                            return string.Format(DaysUntilLicenseGraceExpiration != 1 ? Resources.LicenseExpiresInDaysRenew : Resources.LicenseExpiresInLessThanADayRenew, _parameters.LicenseName, DaysUntilLicenseGraceExpiration);
                        }

                        if (IsLicenseExpiring)
                        {
                            // An auto-renewing subscription shows its renewal date even when that
                            // date is inside the soon window.
                            if (_license.SubscriptionWillRenewAutomatically)
                            {
                                return string.Format(Resources.LicenseWillRenewAutomaticallyOnDate, _parameters.LicenseName, _license.LicenseExpirationDate.Value);
                            }

                            if (!IsLicenseExpiringSoon)
                            {
                                return string.Format(Resources.LicenseWillExpireOnDate, _parameters.LicenseName, _license.LicenseExpirationDate.Value);
                            }

                            // This resource gets the date first and the product name second, the
                            // reverse of the neighbouring calls.
                            return string.Format(Resources.NeedActiveLicenseAfterDate, _license.LicenseExpirationDate.Value, _parameters.ProductName);
                        }
                        else if (IsSupportExpiring)
                        {
                            if (!IsSupportExpiringSoon)
                            {
                                return string.Format(Resources.SupportWillExpireOnDate, _parameters.LicenseName, SupportExpiration.Value);
                            }

                            // Near-expiring support and a Valid license with no license or support
                            // date give no subtitle, so callers must accept null here and below.
                            return null;
                        }
                        else
                        {
                            return null;
                        }

                    case LicenseState.LimitedFunctionality:
                        return string.Format(Resources.ContinueWithLimitedFeatures, _parameters.ProductName);
                }

                // Any state without its own case falls back to the license-required text.
                return string.Format(Resources.LicenseRequired, _parameters.ProductName);
            }
        }
    }
}
