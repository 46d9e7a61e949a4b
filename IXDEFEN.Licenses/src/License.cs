using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using IXDEFEN.MVVM;

namespace IXDEFEN.Licenses
{
    /// <summary>
    /// Reads the licence record, a plain file of "Name=Value" lines with dates in UTC (ISO 8601).
    /// No file gives the unlicensed licence: no dates, not activated, Inactive. A file that can't
    /// be read or parsed throws.
    /// </summary>
    internal class License : NotifyPropertyChanged, ILicense
    {
        /// <summary>
        /// Once set, this overrides the dates: a later rewrite of the record can't move State off
        /// what the server last gave.
        /// </summary>
        private LicenseState? _serverState;
        private LicenseState _state;
        private DateTime? _trialExpirationDate;
        private DateTime? _licenseExpirationDate;
        private DateTime? _licenseExpirationGraceDate;
        private DateTime? _supportExpirationDate;
        private DateTime? _prereleaseExpirationDate;
        private bool _hasBeenActivated;
        private bool _subscriptionWillRenewAutomatically;
        private string _serialNumber;
        private string _activeFeatures;
        private readonly FileSystemWatcher _recordWatcher;
        /// <summary>
        /// Read runs on the constructor's thread, on watcher threads and in refresh tasks; the lock
        /// lets only one parse set the properties at a time.
        /// </summary>
        private readonly object _readLock = new object();

        /// <summary>
        /// The record is watched, so a refresh through another instance, or any rewrite of the
        /// record, reaches this one too.
        /// </summary>
        public License(string path)
        {
            Path = path;
            // The read comes before the watcher starts, so a bad record throws from the
            // constructor instead of being swallowed in OnRecordChanged.
            Read();

            var folder = System.IO.Path.GetDirectoryName(path);
            // The watcher needs an existing folder; creating it lets a record written later still
            // be seen.
            Directory.CreateDirectory(folder);
            _recordWatcher = new FileSystemWatcher(folder, System.IO.Path.GetFileName(path));
            _recordWatcher.Changed += OnRecordChanged;
            _recordWatcher.Created += OnRecordChanged;
            _recordWatcher.Deleted += OnRecordChanged;
            _recordWatcher.Renamed += OnRecordChanged;
            _recordWatcher.EnableRaisingEvents = true;
        }

        private void OnRecordChanged(object sender, FileSystemEventArgs e)
        {
            // A record caught half written is read again on its next change.
            try
            {
                Read();
            }
            catch (Exception)
            {
            }
        }

        public string Path { get; }

        public LicenseState State { get => _state; private set => Set(ref _state, value); }

        public DateTime? TrialExpirationDate { get => _trialExpirationDate; private set => Set(ref _trialExpirationDate, value); }

        public DateTime? LicenseExpirationDate { get => _licenseExpirationDate; private set => Set(ref _licenseExpirationDate, value); }

        public DateTime? LicenseExpirationGraceDate { get => _licenseExpirationGraceDate; private set => Set(ref _licenseExpirationGraceDate, value); }

        public DateTime? SupportExpirationDate { get => _supportExpirationDate; private set => Set(ref _supportExpirationDate, value); }

        public DateTime? PrereleaseExpirationDate { get => _prereleaseExpirationDate; private set => Set(ref _prereleaseExpirationDate, value); }

        public bool HasBeenActivated { get => _hasBeenActivated; private set => Set(ref _hasBeenActivated, value); }

        public bool SubscriptionWillRenewAutomatically { get => _subscriptionWillRenewAutomatically; private set => Set(ref _subscriptionWillRenewAutomatically, value); }

        public string SerialNumber { get => _serialNumber; private set => Set(ref _serialNumber, value); }

        public string ActiveFeatures { get => _activeFeatures; private set => Set(ref _activeFeatures, value); }

        public Task RefreshAsync()
        {
            return Task.Run(() =>
            {
                // A refused or unreachable server leaves the state it last gave.
                try
                {
                    _serverState = LicenseServer.Refresh(SerialNumber);
                }
                catch (WebException)
                {
                }

                // Read runs even when the server failed, so changes to the record still take
                // effect.
                Read();
            });
        }

        public void Dispose()
        {
            // This stops reads from watcher events; a RefreshAsync still running can read once
            // more.
            _recordWatcher.Dispose();
        }

        private void Read()
        {
            lock (_readLock)
            {
                // Blank lines are skipped and each line splits at its first '=' only, so a value
                // may contain '='. A name given twice throws.
                var values = File.Exists(Path)
                    ? File.ReadAllLines(Path).Where(line => line.Trim().Length > 0).Select(line => line.Split(new[] { '=' }, 2)).ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim())
                    : new System.Collections.Generic.Dictionary<string, string>();
                // An empty value counts as absent.
                string Value(string name) => values.TryGetValue(name, out var value) && value.Length > 0 ? value : null;
                // A value without an offset is taken as UTC; one with an offset is converted, so a
                // parsed date's Kind is Utc.
                DateTime? Date(string name) => Value(name) is string value ? DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal) : (DateTime?)null;

                // Each setter raises PropertyChanged inside the lock, on whichever thread is
                // reading.
                SerialNumber = Value(nameof(SerialNumber));
                TrialExpirationDate = Date(nameof(TrialExpirationDate));
                LicenseExpirationDate = Date(nameof(LicenseExpirationDate));
                LicenseExpirationGraceDate = Date(nameof(LicenseExpirationGraceDate));
                SupportExpirationDate = Date(nameof(SupportExpirationDate));
                PrereleaseExpirationDate = Date(nameof(PrereleaseExpirationDate));
                // An absent value means false; anything bool.Parse rejects throws and fails the
                // read.
                HasBeenActivated = bool.Parse(Value(nameof(HasBeenActivated)) ?? "false");
                SubscriptionWillRenewAutomatically = bool.Parse(Value(nameof(SubscriptionWillRenewAutomatically)) ?? "false");
                ActiveFeatures = Value(nameof(ActiveFeatures));

                // A licence ends at its grace date when it has one.
                bool expired = new[] { TrialExpirationDate, LicenseExpirationGraceDate ?? LicenseExpirationDate }.Any(date => date <= DateTime.UtcNow);
                State = _serverState ?? (expired ? LicenseState.Expired : LicenseState.Inactive);
            }
        }
    }
}
