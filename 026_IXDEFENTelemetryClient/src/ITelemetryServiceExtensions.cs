/*
 * Sends an event by name alone, with a callback that adds no properties or metrics.
 */
using IXDEFEN.Telemetry.Client;
using System.Threading.Tasks;

namespace IXDEFEN.Telemetry.Client
{
    public static class ITelemetryServiceExtensions
    {
        public static Task SendEventAsync(this ITelemetryService telemetryService, string name)
        {
            return telemetryService.SendEventAsync(name, _ => { });
        }
    }
}
