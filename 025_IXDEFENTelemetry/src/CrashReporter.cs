/*
 * Lets an app run a separate copy of itself as a crash-reporting process, marked by a fixed
 * command-line switch. Start initializes AppCenter and the crash reporter once per process and
 * returns the task that reports the user's choice.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace IXDEFEN.Telemetry
{
    /// <summary>
    /// Starts the current app as a crash reporting instance and runs the
    /// crash reporter inside it.
    /// </summary>
    public static class CrashReporter
    {
        private const string _crashReporterArg = "/telemetry:crashreporter";

        private static int _startCount = 0;

        public static bool IsAppCrashReportingInstance(IEnumerable<string> args)
            => args.Contains(_crashReporterArg);

        public static void StartAsCrashReporter(Assembly assembly)
            => System.Diagnostics.Process.Start(assembly.Location, _crashReporterArg);

        public static Task<bool> Start(string appID)
        {
            // Goes from 0 to 1 only once. Any second call throws, even if the first call failed.
            if (Interlocked.CompareExchange(ref _startCount, 1, 0) != 0)
                throw new InvalidOperationException("Already started.");

            try {
                Initializer.Initialize(appID);

                AppCenterCrashCollector.Start();

                return AppCenterCrashReporter.Start(appID);
            } catch (Exception exception) {
                Trace.TraceError("Couldn't start crash reporter: "
                    + exception.Message);

                // Startup errors are returned as a faulted task rather than thrown. Only the
                // "Already started" error above reaches the caller synchronously.
                return Task.FromException<bool>(exception);
            }
        }
    }
}
