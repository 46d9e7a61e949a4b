/*
 * Exposes one HKLM registry key and raises an event when that key changes. The constructor opens
 * the key read-only once and starts a WMI RegistryKeyChangeEvent watcher; each event that arrives
 * raises GeneralKeyChanged. ShowIconInTaskbar reads through the cached handle, but writes through
 * a separately opened writable handle. Dispose stops the watcher and releases the cached handle.
 */
using Microsoft.Win32;
using IXDEFEN.RocketApp;
using System;
using System.Management;

namespace HelperApp.Library
{
    [Singleton(null)]
    internal class RegistrySettings : IDisposable
    {
        private const string _generalKeyPath = "SOFTWARE\\IXDEFEN\\MacDrive\\12\\General";
        private RegistryKey _generalKey;
        private ManagementEventWatcher _generalKeyWatcher;

        public RegistrySettings()
        {
            _generalKey = Registry.LocalMachine.OpenSubKey(_generalKeyPath);

            // Watch for general registry key changes
            var query = new WqlEventQuery("SELECT * FROM RegistryKeyChangeEvent WHERE Hive = 'HKEY_LOCAL_MACHINE' AND KeyPath = '" + _generalKeyPath.Replace(@"\", "\\\\") + "'");
            // The key path's backslashes are doubled in the query because WQL string literals
            // treat a backslash as an escape.
            _generalKeyWatcher = new ManagementEventWatcher(query);
            _generalKeyWatcher.EventArrived += new EventArrivedEventHandler((s, e) =>
            {
                GeneralKeyChanged?.Invoke(this, EventArgs.Empty);
            });

            // If Start throws, the exception is swallowed: the object stays usable, but
            // GeneralKeyChanged is never raised.
            try
            {
                _generalKeyWatcher.Start();
            }
            catch (Exception)
            {
            }
        }

        public event EventHandler GeneralKeyChanged;


        protected virtual void Dispose(bool disposing)
        {
            if (_generalKeyWatcher != null)
            {
                _generalKeyWatcher.Stop();
                _generalKeyWatcher.Dispose();
                _generalKeyWatcher = null;
            }

            _generalKey?.Dispose();
            _generalKey = null;
        }

        ~RegistrySettings()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public RegistryKey GeneralKey
        {
            get
            { return _generalKey; }
        }

        public bool ShowIconInTaskbar
        {
            get
            {
                // Defaults to 1 (shown) when the key or the value is missing; only a stored 1
                // yields true, so 0 or 2 yield false.
                int keyVal = 1;
                if (GeneralKey != null)
                {
                    keyVal = (int)(GeneralKey?.GetValue("ShowTaskbarNotificationIcon", 1));
                }
                return (keyVal == 1);
            }

            set
            {
                // If the key does not exist, the setter does nothing.
                using (var generalKey = Registry.LocalMachine.OpenSubKey(_generalKeyPath, true))
                {
                    if (generalKey != null)
                    {
                        if (value == true)
                        {
                            generalKey.SetValue("ShowTaskbarNotificationIcon", 1);
                        }
                        else
                        {
                            generalKey.SetValue("ShowTaskbarNotificationIcon", 0);
                        }
                        generalKey.Flush();
                    }
                }
            }
        }
    }
}
