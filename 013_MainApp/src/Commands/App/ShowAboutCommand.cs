/*
 * Builds and shows the modal About dialog. It sends a telemetry event and looks up the installed
 * product's name through the Windows Installer COM automation object, using a fixed upgrade code.
 * License details are then layered onto that name: an expired or invalid state wraps it in a
 * resource format, and an expiration date is appended. The finished text becomes the window's
 * details text, and the same upgrade code is handed to the window.
 */
using System;
using System.Windows;

using MainApp.Properties;

using IXDEFEN.Dialogs;
using IXDEFEN.RocketApp.Commands;
using IXDEFEN.Licenses;
using IXDEFEN.Telemetry.Client;
using Caliburn.Micro;
using WindowsInstaller;
using MainApp.Library;

namespace MainApp.Commands.App
{
    class ShowAboutCommand : CommandBase<object>
    {
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            // ProductService holds the same upgrade code, so both must stay in step.
            const string upgradeCode = "{B6916668-60EA-4EE6-AC3E-DA8989868EC0}";

            IoC.Get<ITelemetryService>().SendEventAsync("Show window: About");

            var license = Caliburn.Micro.IoC.Get<LicenseService>().License;

            // Get Product Name with Upgrade Code
            string productName = null;
            try
            {
                // Any COM or installer failure in this block is swallowed and leaves productName
                // null, so the fallback below applies.
                var msiInstaller = (Installer)Activator.CreateInstance(Type.GetTypeFromProgID("WindowsInstaller.Installer"));
                // When several installs share the upgrade code, only the first related product is
                // used.
                var relatedProducts = msiInstaller.RelatedProducts[upgradeCode];
                if (relatedProducts.Count > 0)
                {
                    var productCode = relatedProducts[0];
                    productName = msiInstaller.ProductInfo[productCode, "ProductName"];
                }
            }
            catch
            {
            }
            // After this line productName is never null, so the status message always starts from
            // a non-null string.
            productName = productName ?? "MacDrive 12";
            
            var licenseStatusMessage = productName;
            if (license != null && license.State == LicenseState.Expired)
            {
                licenseStatusMessage = licenseStatusMessage != null
                    ? string.Format(Resources.AboutLicenseExpiredFormat, licenseStatusMessage)
                    : Resources.AboutLicenseExpired;
            }
            else if (license != null && license.State == LicenseState.Invalid)
            {
                licenseStatusMessage = licenseStatusMessage != null 
                    ? string.Format(Resources.AboutLicenseInvalidFormat, licenseStatusMessage)
                    : Resources.AboutLicenseInvalid;
            }

            // Only an activated, valid license shows its license expiration date. Every other
            // non-null license falls to the prerelease date instead. For example, an unactivated,
            // expired license with a prerelease date gets the expired wrapper first and then the
            // expires format applied on top.
            if (license != null && license.HasBeenActivated && license.State == LicenseState.Valid)
            {
                if (license.LicenseExpirationDate != null)
                {
                    var expiration = license.LicenseExpirationDate.Value;
                    licenseStatusMessage = string.Format(Resources.AboutLicenseExpiresFormat, licenseStatusMessage, expiration);
                }
            }
            else
            {
                if (license != null && license.PrereleaseExpirationDate != null)
                {
                    var trialExpiration = license.PrereleaseExpirationDate.Value;
                    licenseStatusMessage = string.Format(Resources.AboutLicenseExpiresFormat, licenseStatusMessage, trialExpiration);
                }
            }

            var aboutWindow = new AboutWindow()
            {
                MsiUpgradeCode = upgradeCode,
                DetailsText = licenseStatusMessage != null ? string.Format(Resources.AboutLicenseDetailsFormat, licenseStatusMessage) : null,
                LearnMoreUrlText = "product.example",
                LearnMoreUrl = "https://www.product.example",
            };
            // ShowDialog blocks the calling thread until the About window closes.
            aboutWindow.ShowDialog();
        }
    }
}
