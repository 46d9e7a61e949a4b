using System;
using System.Threading.Tasks;

namespace IXDEFEN.Telemetry
{
    /// <summary>
    ///     Exposes product specific Telemetry Service interface methods.
    /// </summary>
    public static class ITelemetryServiceExtensions
    {
        /// <summary>
        ///     Sends a named event.
        /// </summary>
        /// <param name="telemetryService">
        ///     The implementation of this interface to send the event with.
        /// </param>
        /// <param name="name">
        ///     A string to identify various events in your application. But do not store any sensitive/identifiable data here.
        /// </param>
        public static Task SendEventAsync(this ITelemetryService telemetryService, string name)
        {
            // The casts pick the full overload. A bare null would be ambiguous between callback
            // delegate types. Null callbacks add no properties or measurements.
            return telemetryService.SendEventAsync(name, (Action<IProperties>) null, (Action<IMeasurements>) null);
        }

        /// <summary>
        ///     Sends a named event.
        /// </summary>
        /// <param name="telemetryService">
        ///     The implementation of this interface to send the event with.
        /// </param>
        /// <param name="name">
        ///     A string to identify various events in your application.
        /// </param>
        /// <param name="propertiesCallback">
        ///     The callback class instance that contains the "Name/Value" pairs for event data.
        /// </param>
        public static Task SendEventAsync(this ITelemetryService telemetryService, string name,
            Action<IProperties> propertiesCallback)
        {
            // The measurements callback is null, so only the supplied properties are attached.
            return telemetryService.SendEventAsync(name, propertiesCallback, (Action<IMeasurements>) null);
        }

        /// <summary>
        ///     Send the information about unhandled exceptions.
        /// </summary>
        /// <param name="telemetryService">
        ///     The implementation of this interface to send the event with.
        /// </param>
        /// <param name="exception">
        ///     An exception instance that will be built into the crash report.
        /// </param>
        public static Task SendExceptionAsync(this ITelemetryService telemetryService, Exception exception)
        {
            // Both callbacks are null, so the report carries only the exception itself.
            return telemetryService.SendExceptionAsync(exception, (Action<IProperties>) null,
                (Action<IMeasurements>) null);
        }

        /// <summary>
        ///     Send the information about unhandled exceptions to IXDEFEN AI..
        /// </summary>
        /// <param name="telemetryService">
        ///     The implementation of this interface to send the event with.
        /// </param>
        /// <param name="exception">
        ///     An exception instance that will be built into the crash report.
        /// </param>
        /// <param name="propertiesCallback">
        ///     A callback class instance that contains the additional properties of the event. Must not include sensitive information.
        /// </param>
        public static Task SendExceptionAsync(this ITelemetryService telemetryService, Exception exception,
            Action<IProperties> propertiesCallback)
        {
            // The null measurements callback is cast so the call binds to the three-argument
            // overload.
            return telemetryService.SendExceptionAsync(exception, propertiesCallback,
                (Action<IMeasurements>) null);
        }

        /// <summary>
        ///     Sends a Trace.
        /// </summary>
        /// <param name="telemetryService">
        ///     The implementation of this interface to send the event with.
        /// </param>
        /// <param name="message">
        ///     Message to send.
        /// </param>
        public static Task SendTraceAsync(this ITelemetryService telemetryService, string message)
        {
            // Verbose is the default severity for traces sent without an explicit level.
            return telemetryService.SendTraceAsync(message, (Action<IProperties>) null,
                TelemetryService.SeverityLevel.Verbose);
        }

        /// <summary>
        ///     Sends a Trace.
        /// </summary>
        /// <param name="telemetryService">
        ///     The implementation of this interface to send the event with.
        /// </param>
        /// <param name="message">
        ///     Message to send.
        /// </param>
        /// <param name="severityLevel">
        ///     Trace severity level. Default value is 'Verbose'.
        /// </param>
        public static Task SendTraceAsync(this ITelemetryService telemetryService, string message,
            TelemetryService.SeverityLevel severityLevel)
        {
            // No properties callback, so only the message and chosen severity are sent.
            return telemetryService.SendTraceAsync(message, (Action<IProperties>) null, severityLevel);
        }
    }
}
