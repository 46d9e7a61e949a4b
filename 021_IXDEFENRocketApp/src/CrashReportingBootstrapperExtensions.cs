/*
 * Sets up crash reporting in one of two modes, picked from the startup arguments. In a
 * crash-reporting instance, the Starting event is cancelled, the reporter runs, and the app then
 * shuts down; otherwise, an unhandled dispatcher exception starts the reporter for the app's
 * assembly.
 */
using System.Reflection;
using IXDEFEN.Telemetry;

namespace IXDEFEN.RocketApp
{
    public static class CrashReportingBootstrapperExtensions
    {
        public static Bootstrapper CongigureCrashReporting(this Bootstrapper bootstrapper, string appSecret)
        {
            if (Telemetry.CrashReporter.IsAppCrashReportingInstance(bootstrapper.Args))
            {
                bootstrapper.Starting += (sender, e) =>
                {
                    e.Cancel = true;

                    CrashReporter.Start(appSecret).ContinueWith(t =>
                    {                    
                        // The continuation may run off the UI thread, so Shutdown is marshalled
                        // through the dispatcher.
                        bootstrapper.Application.Dispatcher.Invoke(() =>
                        {
                            bootstrapper.Application.Shutdown();
                        });
                    });
                };
            }
            else
            {
                bootstrapper.Application.DispatcherUnhandledException += (e, args) =>
                {
                    Telemetry.CrashReporter.StartAsCrashReporter(bootstrapper.Application.GetType().Assembly);
                };
            }

            return bootstrapper;
        }
    }
}
