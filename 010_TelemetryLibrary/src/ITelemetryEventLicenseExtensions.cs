/*
 * Adds properties to a telemetry event describing a license's state and, depending on that state
 * and on whether the license was activated, how many days remain until or have passed since an
 * expiration date. The extension returns the same event so calls can be chained. Any exception
 * from reading the license or adding a property is swallowed, so a failing license lookup leaves
 * the event partly filled rather than stopping it from being sent.
 */
using IXDEFEN.Telemetry.Client;
using System;
using IXDEFEN.Licenses;

namespace TelemetryLibrary
{
    internal static class ITelemetryEventLicenseExtensions
    {
        internal static ITelemetryEvent AddLicense(this ITelemetryEvent @event, ILicense license)
        {
            try
            {
                // Taken once so every day count in this call measures from the same instant, in
                // local time.
                var now = DateTime.Now;
                var expirationDate = license.LicenseExpirationDate;
                var supportExpirationDate = license.SupportExpirationDate;
                var activeFeatures = license.ActiveFeatures;
                // At most one day-count property is added per call; Grace adds no State property
                // at all, only the days since expiration.
                switch (license.State)
                {
                    case LicenseState.Inactive:
                        @event.AddProperty("License: State", "Inactive");
                        break;
                    case LicenseState.Expired:
                        @event.AddProperty("License: State", "Expired");
                        if (license.HasBeenActivated)
                        {
                            if(expirationDate.HasValue)
                            {
                                // TotalDays is fractional and positive once the date has passed,
                                // e.g. an expiration 36 hours ago gives 1.5.
                                @event.AddProperty("License: Days after license expiration", (now - expirationDate.Value).TotalDays);
                            }
                        }
                        else if (expirationDate.HasValue)
                        {
                            @event.AddProperty("License: Days after trial expiration", (now - expirationDate.Value).TotalDays);
                        }
                        break;
                    case LicenseState.Invalid:
                        @event.AddProperty("License: State", "Invalid");
                        break;
                    case LicenseState.Valid:
                        @event.AddProperty("License: State", "Active");
                        if (license.HasBeenActivated)
                        {
                            if (expirationDate.HasValue)
                            {
                                @event.AddProperty("License: Days before license expiration", (expirationDate.Value - now).TotalDays);
                            }
                            else if (supportExpirationDate.HasValue)
                            {
                                // Support days are reported only for an activated license that has
                                // no license expiration date.
                                @event.AddProperty("License: Days before support expiration", (supportExpirationDate.Value - now).TotalDays);
                            }
                        }
                        else if (expirationDate.HasValue)
                        {
                            // Reported for a license that is valid but was never activated,
                            // counting down to its expiration date.
                            @event.AddProperty("License: Days before trial expiration", (expirationDate.Value - now).TotalDays);
                        }
                        break;
                    case LicenseState.Grace:
                        if (expirationDate.HasValue)
                        {
                            @event.AddProperty("License: Days since license expiration", (now - expirationDate.Value).TotalDays);
                        }
                        break;
                }
            }
            catch { }
            // Also reached after a swallowed exception, returning the event with whatever
            // properties were added before the failure.
            return @event;
        }
    }
}
