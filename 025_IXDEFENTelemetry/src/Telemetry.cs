/*
 * Sends AppCenter analytics events, gated by an IsEnabled value in a registry subkey. The
 * constructor opens that subkey read-only and reads an optional TestProperty. Start initializes
 * AppCenter and matches Analytics to the stored setting. Each SendEventAsync call rereads the
 * setting, resyncs Analytics if it differs and tracks the event on the thread pool.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Microsoft.Win32;
using IXDEFEN.Core;

namespace IXDEFEN.Telemetry
{
    public class Telemetry : Disposable, ITelemetry, IStartable
    {
        private readonly string _appID;
        private readonly RegistryKey _settingsKeyRoot;
        private readonly string _settingsKeyPath;
        private readonly RegistryKey _settingsKey;
        private readonly string _testValue;

        private bool _isEnabled;

        public Telemetry(string appID, RegistryKey settingsKeyRoot,
            string settingsKeyPath)
        {
            _appID = appID;
            _settingsKeyRoot = settingsKeyRoot;
            _settingsKeyPath = settingsKeyPath;

            // Opened read-only; a missing subkey makes the constructor throw.
            _settingsKey = settingsKeyRoot.OpenSubKey(settingsKeyPath)
                ?? throw new ArgumentException("Registry path not found.");

            _testValue = (string)_settingsKey.GetValue("TestProperty");
        }

        public void Start()
        {
            Initializer.Initialize(_appID);

            Analytics.SetEnabledAsync(this.IsEnabled).Wait();
        }

        protected override void Dispose(bool disposing)
        {
            _settingsKey?.Dispose();
        }

        public bool IsEnabled
        {
            get {
                // Read fresh on every access. A missing value counts as 0 (disabled), and any
                // nonzero value enables sending.
                _isEnabled = ((int?)_settingsKey.GetValue("IsEnabled")).GetValueOrDefault() != 0;
                return _isEnabled;
            }
            set {
                // Writes through a separately opened writable key, because the cached key is
                // read-only.
                using (var key = _settingsKeyRoot.OpenSubKey(_settingsKeyPath, true))
                    key.SetValue("IsEnabled", value ? 1 : 0);
            }
        }

        public Task SendEventAsync(string name,
            Action<IEventProperties> propertiesCallback)
        {
            // Every exception, including those from the callback, is logged and swallowed, so the
            // returned task never faults.
            return Task.Run(() => {
                try {
                    // Cache this in case it was changed via external process.
                    var isEnabled = this.IsEnabled;

                    // Was AppCenter disabled via registry change?
                    if (isEnabled != Analytics.IsEnabledAsync().Result)
                        Analytics.SetEnabledAsync(isEnabled).Wait();

                    if (!isEnabled)
                        return;

                    var properties = new EventProperties();

                    // Added before the callback runs, so it counts toward the 20-property limit
                    // and the callback can overwrite it.
                    if (!string.IsNullOrEmpty(_testValue))
                        properties.Add("TestProperty", _testValue);

                    propertiesCallback(properties);

                    Analytics.TrackEvent(name, properties);
                } catch (Exception exception) {
                    Trace.TraceError("Couldn't submit event: {0}", exception.Message);
                }
            });
        }
    }
}
