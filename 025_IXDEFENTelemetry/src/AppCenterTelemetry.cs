/*
 * Sends named analytics events to App Center, gated by an IsEnabled flag stored as an integer in a
 * registry key. The constructor opens that key, reads an optional test marker once, initializes
 * the SDK and aligns the SDK's enabled state with the flag. Events made by CreateEvent call back
 * into Submit, which re-reads the flag on a background task before each send. A change made
 * through the setter or elsewhere in the registry therefore applies to later events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Security.Principal;
using SysEnv = System.Environment;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace IXDEFEN.Telemetry
{
    public class AppCenterTelemetry : ITelemetry, IDisposable
    {
        private readonly string _appID;
        private readonly RegistryKey _settingsKeyRoot;
        private readonly string _settingsKeyPath;
        private readonly RegistryKey _settingsKey;
        private readonly string _testValue;

        private bool _isEnabled;

        public AppCenterTelemetry(string appID, RegistryKey settingsKeyRoot,
            string settingsKeyPath)
        {
            try
            {
                _appID = appID;
                _settingsKeyRoot = settingsKeyRoot;
                _settingsKeyPath = settingsKeyPath;
                // Opened read-only; a missing subkey yields null, which later reads tolerate
                // through null-conditional access.
                _settingsKey = settingsKeyRoot.OpenSubKey(settingsKeyPath);

                _testValue = (string)_settingsKey?.GetValue("TestProperty");

                Initializer.Initialize(appID);
                Microsoft.AppCenter.Analytics.Analytics.SetEnabledAsync(IsEnabled);
            }
            catch
            {
                // Releases the key if any step fails, since a throwing constructor leaves no
                // instance for the caller to dispose.
                Dispose();
                throw;
            }
        }


        ~AppCenterTelemetry()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            _settingsKey?.Dispose();
        }

        public bool IsEnabled
        {
            get
            {
                // Read from the registry on every access; a missing key or value counts as
                // disabled.
                _isEnabled = ((int?)_settingsKey?.GetValue("IsEnabled")).GetValueOrDefault() != 0;
                return _isEnabled;
            }

            set
            {
                // A separate writable handle is needed because the cached key was opened
                // read-only; it is closed right after the write.
                using (var key = _settingsKeyRoot.OpenSubKey(_settingsKeyPath, true))
                {
                    key.SetValue("IsEnabled", value ? 1 : 0);
                }
            }
        }




        public virtual ITelemetryEvent CreateEvent(string name)
        {
            return new TelemetryEvent(this, name);
        }

        internal void Submit(string name, Dictionary<string, string> properties)
        {
            Task.Run(async () =>
            {
                try
                {
                    // Read once so the SDK toggle and the send decision use the same value.
                    var isAppCenterEnabled = IsEnabled;
                    if (isAppCenterEnabled != await Microsoft.AppCenter.Analytics.Analytics.IsEnabledAsync())
                    {
                        await Microsoft.AppCenter.Analytics.Analytics.SetEnabledAsync(isAppCenterEnabled);
                    }
                    if (isAppCenterEnabled)
                    {
                        if (!string.IsNullOrEmpty(_testValue))
                        {
                            // Copies rather than edits so the caller's dictionary never gains the
                            // test entry; a null dictionary becomes a new one.
                            properties = properties == null
                                ? new Dictionary<string, string>()
                                : new Dictionary<string, string>(properties);
                            properties["TestProperty"] = _testValue;
                        }
                        Microsoft.AppCenter.Analytics.Analytics.TrackEvent(name, properties);
                    }
                }
                catch (Exception ex)
                {
                    // Failures stay on the background task and are only traced, so callers never
                    // see them.
                    Trace.TraceError("Couldn't submit event: {0}", ex.Message);
                }
            });
        }
    }
}
