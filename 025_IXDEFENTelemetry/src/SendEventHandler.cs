/*
 * Handles a SendEvent job: it first posts a status update to the job context, then forwards the
 * event name to the telemetry service along with callbacks that copy the request's property and
 * measurement maps into the service's bags. It returns null, so the job produces no reply message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Google.Protobuf;
using Google.Protobuf.Collections;
using IXDEFEN.Jobs.Worker;
using IXDEFEN.Telemetry.Messages;

namespace IXDEFEN.Telemetry
{
    public class SendEventHandler : IJobHandler<SendEvent>
    {
        private readonly ITelemetryService _telemetryService;

        public SendEventHandler(ITelemetryService ts)
        {
            _telemetryService = ts;
        }
        public async Task<IMessage> HandleAsync(SendEvent request, IJobContext context)
        {
            await context.SendStatusUpdateAsync(new StatusUpdate { Status = "Submitting event..." });
            await _telemetryService.SendEventAsync(name: request.EventName,
                                      propertiesCallback: GetProperties(request.Properties),
                                      metricsCallback: GetMetrics(request.Measurements));
            return null;
        }
        private static Action<IProperties> GetProperties(MapField<string, string> mapProps)
        {
            // Copying is deferred until the service calls the delegate; map keys are unique, so
            // each key is added once.
            return (p) => { foreach (KeyValuePair<string, string> x in mapProps) { p.Add(x.Key, x.Value); } };
        }
        private static Action<IMetrics> GetMetrics(MapField<string, double> measurements)
        {
            return (m) => { foreach (KeyValuePair<string, double> x in measurements) { m.Add(x.Key, x.Value); } };
        }
    }
}
