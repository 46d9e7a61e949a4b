/*
 * Detects unreadable user settings by opening the roaming and combined user configurations; either
 * one raises ConfigurationErrorsException when a user config file cannot be read. On that
 * exception it logs, deletes the settings file it can locate, then resets and saves the given
 * settings. The check runs as soon as the extension is called, not during StartAsync. To find the
 * file, it tries the roaming path, or the file named by the exception. If that file does not
 * exist, it swaps the local and roaming application-data roots.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace IXDEFEN.RocketApp
{
    public static class CorruptUserSettingsBootstrapperExtensions
    {
        public static Bootstrapper ConfigureCorruptUserSettingsRepair(this Bootstrapper bootstrapper, ApplicationSettingsBase settings)
        {
            try
            {
                // Opening both levels reads the roaming file and also the local one, so a fault in
                // either throws here.
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming);
                ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
            }
            catch (ConfigurationErrorsException e)
            {
                Trace.TraceError("Attempting to repair corrupt user settings {0}.", e.Message);

                string settingsFilePath = GetUserSettingsFilePath();

                // The swapped path may also be missing, so deletion only happens if the file
                // exists.
                if (File.Exists(settingsFilePath))
                    File.Delete(settingsFilePath);

                // Reset and Save run after the delete, so a new settings file is written from the
                // defaults.
                settings.Reset();
                settings.Save();
            }

            return bootstrapper;
        }

        private static string GetUserSettingsFilePath()
        {
            string settingsFilePath = GetAnyUserSettingsFilePath();

            if (File.Exists(settingsFilePath))
                return settingsFilePath;

            // Messy fix for issue with differences in DoNotRedirect folder location.

            var localApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                .Trim(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // Each root is normalised to end in exactly one separator, so StartsWith matches whole
            // folder names and Substring removes exactly the prefix.
            var applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                .Trim(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;

            if (settingsFilePath.StartsWith(localApplicationData))
                settingsFilePath = applicationData + settingsFilePath.Substring(localApplicationData.Length);
            else if (settingsFilePath.StartsWith(applicationData))
                settingsFilePath = localApplicationData + settingsFilePath.Substring(applicationData.Length);

            return settingsFilePath;
        }

        private static string GetAnyUserSettingsFilePath()
        {
            try
            {
                return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming).FilePath;
            }
            catch (ConfigurationErrorsException e)
            {
                // The roaming level itself may be the corrupt one; the combined level reads it too,
                // so the exception's own file is taken first.
                return e.Filename ?? ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal).FilePath;
            }
        }
    }
}
