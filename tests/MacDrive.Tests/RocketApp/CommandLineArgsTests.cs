using System;
using System.Configuration;
using System.IO;
using IXDEFEN.RocketApp;
using IXDEFEN.Telemetry;
using Xunit;

namespace MacDrive.Tests.RocketApp
{
    public class CommandLineArgsTests
    {
        [Fact]
        public void ReadsSwitchesParametersAndUnnamedArguments()
        {
            // Mixes a slash parameter, a dash parameter given twice, a bare value and a switch
            // whose name holds a colon.
            var args = new CommandLineArgs(new[] { "/TestCulture", "de-DE", "-f", "a", "file.txt", "-f", "b", "/telemetry:crashreporter" });

            // Lookup ignores case and whether the name is given with "/" or "-".
            Assert.Equal("de-DE", args.Parameter("-testculture", null));
            // A repeated parameter yields all its values in order.
            Assert.Equal(new[] { "a", "b" }, args.Parameters("F"));
            Assert.True(args.Switch("/TELEMETRY:CRASHREPORTER", false));
            Assert.False(args.Switch("quiet", false));
            // Only slash-prefixed names take their value out of the unnamed arguments.
            Assert.Equal(new[] { "-f", "a", "file.txt", "-f", "b" }, args.Unnamed);
            // A missing parameter returns the default given, typed from it.
            Assert.Equal(42, args.Parameter("count", 42));
            // A slash parameter at the end with no value after it throws.
            Assert.Throws<ArgumentException>(() => new CommandLineArgs(new[] { "/testculture" }).Parameter("testculture", null));
        }

        [Fact]
        public void CrashReportingInstanceIsStartedWithItsExactSwitch()
        {
            // The crash-reporting start cancels the normal app start only for the instance the
            // crash reporter launches.
            Assert.True(CrashReporter.IsAppCrashReportingInstance(new[] { "/lang", "de", "/telemetry:crashreporter" }));
            // Without the exact switch, the app starts normally.
            Assert.False(CrashReporter.IsAppCrashReportingInstance(new[] { "/lang", "de" }));
        }

        class UserSettings : ApplicationSettingsBase { }

        [Fact]
        public void CorruptRoamingUserSettingsAreRepairedAtStart()
        {
            // A truncated XML file at the per-user roaming config path stands for corrupt
            // settings, and the repair must delete it.
            string path = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming).FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "<configuration><userSettings");
            try
            {
                // The first argument is null here, so the repair must work from the settings
                // alone.
                CorruptUserSettingsBootstrapperExtensions.ConfigureCorruptUserSettingsRepair(null, new UserSettings());
                Assert.False(File.Exists(path));
            }
            finally
            {
                // File.Delete does not throw when the repair has already removed the file.
                File.Delete(path);
            }
        }
    }
}
