/*
 * A license wizard that adds nothing to its base; construction runs LicenseWizard's unchanged.
 */
namespace IXDEFEN.Licenses.UI
{
    public class UpgradeWizard : LicenseWizard
    {
        public UpgradeWizard(ILicense license, ILicenseUIParameters parameters)
            : base(license, parameters)
        {
        }
    }
}
