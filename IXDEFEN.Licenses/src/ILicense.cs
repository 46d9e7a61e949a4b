using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace IXDEFEN.Licenses
{
    /// <summary>
    /// The product licence as last read from its record. PropertyChanged is raised for each
    /// property a refresh changes.
    /// </summary>
    public interface ILicense : INotifyPropertyChanged, IDisposable
    {
        LicenseState State { get; }

        DateTime? TrialExpirationDate { get; }

        DateTime? LicenseExpirationDate { get; }

        DateTime? LicenseExpirationGraceDate { get; }

        DateTime? SupportExpirationDate { get; }

        DateTime? PrereleaseExpirationDate { get; }

        bool HasBeenActivated { get; }

        bool SubscriptionWillRenewAutomatically { get; }

        string SerialNumber { get; }

        string ActiveFeatures { get; }

        /// <summary>
        /// The record file.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// Asks the licence server for the licence's state, then reads the record again.
        /// </summary>
        Task RefreshAsync();
    }
}
