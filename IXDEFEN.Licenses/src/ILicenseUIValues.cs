namespace IXDEFEN.Licenses
{
    /// <summary>
    /// The licence texts and choices the wizard derives. The Symbol and Status of its
    /// implementations are types of the UI library, so they stay there.
    /// </summary>
    public interface ILicenseUIValues
    {
        string Title { get; }

        string SubTitle { get; }

        bool CanBeUpgraded { get; }

        bool CanLicenseBeRenewed { get; }

        bool CanSupportBeRenewed { get; }

        bool CanBeReactivated { get; }

        bool CanBePurchased { get; }

        bool CanExecutionContinue { get; }

        bool IsNearExpiration { get; }
    }
}
