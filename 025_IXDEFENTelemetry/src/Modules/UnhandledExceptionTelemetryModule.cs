using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.ApplicationInsights.WindowsServer.TelemetryChannel;
using System;
using System.Threading;

namespace IXDEFEN.Telemetry.Modules
{
    /// <summary>
    ///     Automatically trigger event using <see cref="TelemetryClient" /> when unhandled exception is occur on application.
    /// </summary>
    internal sealed class UnhandledExceptionTelemetryModule : ITelemetryModule, IDisposable
    {
        private readonly ITelemetryChannel channel;
        private readonly Action<UnhandledExceptionEventHandler> unregisterAction;

        /// <summary>
        /// The parameterless form hooks the real AppDomain event and creates its own channel. Tests
        /// can pass their own delegates and channel to the internal constructor.
        /// </summary>
        public UnhandledExceptionTelemetryModule() : this(
            action => AppDomain.CurrentDomain.UnhandledException += action,
            action => AppDomain.CurrentDomain.UnhandledException -= action,
            new ServerTelemetryChannel())
        {
        }

        /// <summary>
        ///     Automatically trigger event using <see cref="TelemetryClient" /> when unhandled exception is occur on
        ///     application.
        /// </summary>
        /// <param name="registerAction">The delegate to handle the event</param>
        /// <param name="unregisterAction">The delegate to handle the unregistered event</param>
        /// <param name="channel">An implementation of <see cref="ITelemetryChannel" />.</param>
        internal UnhandledExceptionTelemetryModule(Action<UnhandledExceptionEventHandler> registerAction,
            Action<UnhandledExceptionEventHandler> unregisterAction, ITelemetryChannel channel)
        {
            this.unregisterAction = unregisterAction;
            this.channel = channel;
            // The handler is attached here, not in Initialize, so crashes are reported from the
            // moment the module is constructed.
            registerAction(CurrentDomainOnUnhandledException);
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
            // Passing the same method group on the same instance yields an equal delegate, which
            // is what lets the unsubscribe match.
            unregisterAction(CurrentDomainOnUnhandledException);
            // The module owns the channel it was given and disposes it here.
            channel?.Dispose();
        }

        /// <summary>
        ///     Invoke whenever <see cref="UnhandledExceptionTelemetryModule" /> invokes.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="unhandledExceptionEventArgs">Contains the initializer and event for unhandled exception handler.</param>
        private void CurrentDomainOnUnhandledException(object sender,
            UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            var telemetryClient = new TelemetryClient(TelemetryConfiguration.Active);
            // ExceptionObject is not always an Exception, and the cast then yields null.
            var exceptionTelemetry = new ExceptionTelemetry(unhandledExceptionEventArgs.ExceptionObject as Exception)
            {
                SeverityLevel = Microsoft.ApplicationInsights.DataContracts.SeverityLevel.Critical
            };
            exceptionTelemetry.Properties.Add("Exception Type", "Unhandled");
            telemetryClient.TrackException(exceptionTelemetry);
            // An unhandled exception usually ends the process, so buffered items are pushed out
            // now.
            telemetryClient.Flush();

            // Blocks for one second so the flushed data can be sent before the process terminates.
            Thread.Sleep(1000);
        }
    }
}
