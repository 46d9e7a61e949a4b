namespace Licenses
{
    public enum LicenseUIIntent
    {
        /// <summary>
        /// This is the only intent, and LicenseUIParameters doesn't read it.
        /// </summary>
        RegisterLicense,
    }
}
