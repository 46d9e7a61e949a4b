namespace IXDEFEN.Licenses
{
    /// <summary>
    /// What the licence wizard shows; a null Title or SubTitle leaves it to the licence's state.
    /// </summary>
    public interface ILicenseUIParameters
    {
        string Title { get; }

        string SubTitle { get; }

        string ProductName { get; }

        string LicenseName { get; }

        string UpgradeActionTitle { get; }

        bool IsBlocked { get; }
    }
}
