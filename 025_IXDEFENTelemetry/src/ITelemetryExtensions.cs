using System.Threading.Tasks;

namespace IXDEFEN.Telemetry
{
    /// <summary>
    /// Provides convenience methods for <see cref="ITelemetry"/>.
    /// </summary>
    public static class ITelemetryExtensions
    {
        public static Task SendEventAsync(this ITelemetry telemetry,
            string name)
        {
            // Sends the event with no properties other than any TestProperty.
            return telemetry.SendEventAsync(name, _ => {});
        }
    }
}
