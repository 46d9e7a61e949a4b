/*
 * Telemetry service whose on/off switch comes from the registry setting, and which stamps every
 * outgoing event with the license's details.
 */
using IXDEFEN.Jobs.Client;
using IXDEFEN.Telemetry.Client;
using System;
using System.Threading.Tasks;
using IXDEFEN.Licenses;

namespace TelemetryLibrary
{
    public class TelemetryService : TelemetryServiceBase
    {
        private readonly ILicense _license;

        public TelemetryService(IJobsClient jobsClient, ILicense license) : base(jobsClient)
        {
            _license = license;
        }

        protected override bool IsEnabled => Settings.IsEnabled;

        protected override async Task SendEventAsync(string name, Action<ITelemetryEvent> callback)
        {
            await base.SendEventAsync(name, @event =>
            {
                // License properties go on first, then the caller's callback fills in its own
                // properties on the same event.
                @event.AddLicense(_license);
                callback.Invoke(@event);
            });
        }
    }
}
