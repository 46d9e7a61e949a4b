/*
 * Sets the current thread's UI culture from a TestCulture string value under SOFTWARE\IXDEFEN,
 * checked in the current-user hive and then the local-machine hive. If neither has it, a
 * testculture command-line parameter is used. Only CurrentUICulture on the calling thread changes.
 * An unknown name makes the CultureInfo constructor throw.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

using Microsoft.Win32;

namespace IXDEFEN.RocketApp
{
    public static class CultureOverrideBootstrapperExtensions
    {
        public static Bootstrapper ConfigureCultureOverrideFromCommandLine(this Bootstrapper bootstrapper)
        {
            string testCultureName = TryGetTestCultureNameFromRegistry()
                                        ?? TryGetCultureFromArgs(bootstrapper.Args);
            if (testCultureName != null)
            {
                var testCulture = new CultureInfo(testCultureName);
                Thread.CurrentThread.CurrentUICulture = testCulture;
            }

            return bootstrapper;
        }

        private static string TryGetCultureFromArgs(IEnumerable<string> appArgs)
        {
            CommandLineArgs args = new CommandLineArgs(appArgs);
            // A trailing testculture with no value throws from Parameter instead of returning
            // null.
            return args.Parameter("testculture", null);
        }

        private static string TryGetTestCultureNameFromRegistry()
        {
            // The first hive that holds a string value wins; a missing key or a value of another
            // type moves on to the next hive.
            foreach (RegistryKey hive in new[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                using (RegistryKey key = hive.OpenSubKey(@"SOFTWARE\IXDEFEN"))
                {
                    if (key == null)
                        continue;

                    if (key.GetValue("TestCulture") is string cultureName)
                        return cultureName;
                }
            }

            return null;
        }
    }
}
