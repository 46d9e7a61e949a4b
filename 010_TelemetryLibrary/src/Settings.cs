/*
 * Reads from the registry, fresh on each access, whether telemetry is switched on.
 */
using Microsoft.Win32;
using System;

namespace TelemetryLibrary
{
    internal static class Settings
    {
        private const string _registryPath = "SOFTWARE\\IXDEFEN\\MacDrive\\12\\Telemetry";

        /// <summary>
        /// False when the key or value is missing or the value is not an Int32; any non-zero
        /// integer counts as enabled.
        /// </summary>
        public static bool IsEnabled
        {
            get
            {
                using (var key = Registry.LocalMachine.OpenSubKey(_registryPath))
                {
                    object value = key?.GetValue("IsEnabled");
                    if (value is Int32)
                    {
                        return ((int)value) != 0;
                    }
                }

                return false;
            }
        }
    }
}
