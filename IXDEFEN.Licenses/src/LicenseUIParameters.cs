using IXDEFEN.Licenses;

namespace Licenses
{
    /// <summary>
    /// The product's wizard parameters: its name, with the titles left to the licence's state.
    /// </summary>
    public class LicenseUIParameters : ILicenseUIParameters
    {
        public LicenseUIParameters(ILicense license, LicenseUIIntent intent)
        {
        }

        public string Title => null;

        public string SubTitle => null;

        public string ProductName => "MacDrive 12";

        public string LicenseName => "MacDrive 12";

        public string UpgradeActionTitle => null;

        public bool IsBlocked => false;
    }
}
