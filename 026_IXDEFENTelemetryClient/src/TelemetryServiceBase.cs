/*
 * Sends named telemetry events as jobs. The caller's callback fills a new TelemetryEvent with
 * properties and metrics. These are then copied into a SendEvent message, and a job is started for
 * it through the jobs client. Calls through the interface reach the protected virtual method, so
 * derived classes can change how sending works.
 */
using IXDEFEN.Jobs.Client;
using IXDEFEN.Telemetry.Client;
using IXDEFEN.Telemetry.Messages;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace IXDEFEN.Telemetry.Client
{

    /// <summary>
    /// Defines a system that sends events.
    /// </summary>
    public interface ITelemetryService
    {
        Task SendEventAsync(string name, Action<ITelemetryEvent> callback);
    }

    /// <summary>
    /// Provides a base class from which telemetry services can derive.
    /// </summary>
    public abstract class TelemetryServiceBase : ITelemetryService
    {
        private readonly IJobsClient _jobsClient;

        public TelemetryServiceBase(IJobsClient jobsClient)
        {
            _jobsClient = jobsClient;
        }

        Task ITelemetryService.SendEventAsync(string name, Action<ITelemetryEvent> callback)
        {
            return this.SendEventAsync(name, callback);
        }

        protected virtual async Task SendEventAsync(string name, Action<ITelemetryEvent> callback)
        {
            // The callback and the job start run on a thread-pool thread, and their exceptions
            // surface through the returned task.
            await Task.Run(async () =>
            {
                // This is checked before the callback runs, so a disabled service never invokes
                // it.
                if (!this.IsEnabled) { return; }

                var @event = new TelemetryEvent();
                callback.Invoke(@event);

                var message = new SendEvent { EventName = name };
                message.Properties.Add(@event.Properties);
                message.Measurements.Add(@event.Metrics);

                await _jobsClient.Job(message).Start().Task;
            });
        }

        protected abstract bool IsEnabled { get; }

    }
}
