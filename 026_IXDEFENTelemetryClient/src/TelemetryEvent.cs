using System.Collections.Generic;

namespace IXDEFEN.Telemetry.Client
{
    /// <summary>
    /// Records traces of your application's operation so you can analyze performance and 
    /// usage.
    /// </summary>
    public interface ITelemetryEvent
    {
        ITelemetryEvent AddProperty(string key, string value);

        ITelemetryEvent AddMetric(string key, double value);
    }

    /// <summary>
    /// Defines an event.
    /// </summary>
    internal class TelemetryEvent : ITelemetryEvent
    {
        public ITelemetryEvent AddProperty(string key, string value)
        {
            // A repeated key overwrites the earlier value instead of throwing.
            this.Properties[key] = value;
            return this;
        }

        public ITelemetryEvent AddMetric(string key, double value)
        {
            this.Metrics[key] = value;
            return this;
        }

        /// <summary>
        /// TelemetryServiceBase copies these into the outgoing message. Both dictionaries start
        /// empty.
        /// </summary>
        internal IDictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        internal IDictionary<string, double> Metrics { get; } = new Dictionary<string, double>();

    }
}
