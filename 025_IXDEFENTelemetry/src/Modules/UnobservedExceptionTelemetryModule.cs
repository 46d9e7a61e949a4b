using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace IXDEFEN.Telemetry.Modules
{
    /// <summary>
    ///     Automatically trigger event using <see cref="TelemetryClient" /> when unhandled exception is occur on application.
    /// </summary>
    internal sealed class UnobservedExceptionTelemetryModule : ITelemetryModule, IDisposable
    {
        private readonly ITelemetryChannel channel;
        private readonly Action<EventHandler<UnobservedTaskExceptionEventArgs>> unregisterActionUnobserved;

        /// <summary>
        /// The parameterless form subscribes to the static TaskScheduler event and creates its own
        /// channel.
        /// </summary>
        public UnobservedExceptionTelemetryModule() : this(
            action => TaskScheduler.UnobservedTaskException += action,
            action => TaskScheduler.UnobservedTaskException -= action,
            new ServerTelemetryChannel())
        {
        }

        /// <summary>
        ///     Automatically trigger event using <see cref="TelemetryClient" /> when unhandled exception is occur on
        ///     application.
        /// </summary>
        /// <param name="registerActionUnobserved">The delegate to handle the event</param>
        /// <param name="unregisterActionUnobserved">The delegate to handle the unregistered event</param>
        /// <param name="channel">An implementation of <see cref="ITelemetryChannel" />.</param>
        internal UnobservedExceptionTelemetryModule(
            Action<EventHandler<UnobservedTaskExceptionEventArgs>> registerActionUnobserved,
            Action<EventHandler<UnobservedTaskExceptionEventArgs>> unregisterActionUnobserved,
            ITelemetryChannel channel)
        {
            this.unregisterActionUnobserved = unregisterActionUnobserved;
            this.channel = channel;
            // Subscribed at construction, so faulted tasks collected afterwards are reported even
            // if Initialize is never called.
            registerActionUnobserved(CurrentDomainOnUnobservedException);
        }

        /// <summary>
        ///     Implements initialize method.
        /// </summary>
        public void Initialize(TelemetryConfiguration configuration)
        {
        }

        /// <summary>
        ///     Implements <see cref="IDisposable" /> interface.
        /// </summary>
        public void Dispose()
        {
            // The same method group on the same instance produces an equal delegate, so the
            // handler is really removed.
            unregisterActionUnobserved(CurrentDomainOnUnobservedException);
            // The channel passed in belongs to this module and is released with it.
            channel?.Dispose();
        }

        /// <summary>
        ///     Invoke whenever <see cref="UnobservedExceptionTelemetryModule" /> invokes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="unobservedExceptionEventArgs">Contains the initializer and event for unhandled exception handler.</param>
        private void CurrentDomainOnUnobservedException(object sender,
            UnobservedTaskExceptionEventArgs unobservedExceptionEventArgs)
        {
            // The event fires when a faulted task is finalized without its exception being read.
            // It is usually raised on the finalizer thread.
            var telemetryClient = new TelemetryClient(TelemetryConfiguration.Active);
            var exceptionTelemetry = new ExceptionTelemetry(unobservedExceptionEventArgs.Exception)
            {
                SeverityLevel = Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Critical
            };
            // The handler never calls SetObserved, so the runtime's escalation policy for the
            // exception stays unchanged.
            exceptionTelemetry.Properties.Add("Exception Type", "Unobserved Task");
            telemetryClient.TrackException(exceptionTelemetry);
            telemetryClient.Flush();

            // Flush and then wait one second so the report is sent before any shutdown. This
            // blocks the raising thread for that time.
            Thread.Sleep(1000);
        }
    }
}
