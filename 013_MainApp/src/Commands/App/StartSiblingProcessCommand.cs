/*
 * Launches another executable that sits in the same folder as this assembly, after sending a
 * telemetry event named by the caller. A launch the user cancels is ignored, while other launch
 * errors propagate.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;

using Caliburn.Micro;

using IXDEFEN.RocketApp.Commands;
using IXDEFEN.Telemetry.Client;

namespace MainApp.Commands.App
{
    class StartSiblingProcessCommand : CommandBase<object>
    {
        readonly string _processName;
        readonly string _telemetryName;

        public StartSiblingProcessCommand(string processName, string telemetryName)
        {
            _processName = processName;
            _telemetryName = telemetryName;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {
            IoC.Get<ITelemetryService>().SendEventAsync("Start app: " + _telemetryName);

            try
            {
                var us = GetType().Assembly;
                // Resolving against the assembly's location rather than the working directory
                // keeps the launch independent of where the app was started from.
                var us_dir = Path.GetDirectoryName(us.Location);
                Process.Start(Path.Combine(us_dir, _processName));
            }
            catch (Win32Exception e)
            {
                // 1223 is returned when the user cancels, for example by declining an elevation
                // prompt, and only that case is silenced.
                if (e.NativeErrorCode != 1223 /*ERROR_CANCELED*/)
                    throw;
            }
        }
    }
}
