using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace IXDEFEN.Telemetry
{
    /// <summary>
    /// Configures AppCenter to process every crash report and to wait for
    /// the user's confirmation before sending it.
    /// </summary>
    internal static class AppCenterCrashCollector
    {
        /// <summary>
        /// Handlers are static on Crashes, so a later assignment of the same property, such as in
        /// AppCenterCrashReporter.Start, replaces these.
        /// </summary>
        internal static void Start()
        {
            // Always process the error report.
            Crashes.ShouldProcessErrorReport = report => true;

            // Wait for the user to confirm sending.
            Crashes.ShouldAwaitUserConfirmation = () => true;
        }
    }
}
