/*
 * Collects string-converted properties for one named event and hands them to its
 * AppCenterTelemetry when submitted.
 */
using System.Collections.Generic;

namespace IXDEFEN.Telemetry
{
    internal class TelemetryEvent : ITelemetryEvent
    {
        private readonly AppCenterTelemetry _telemetry;

        private readonly string _name;
        public Dictionary<string, string> _properties;

        public TelemetryEvent(AppCenterTelemetry telemetry, string name)
        {
            _telemetry = telemetry;
            _name = name;
        }

        public ITelemetryEvent SetProperty(string name, object value)
        {
            if (_properties == null)
            {
                _properties = new Dictionary<string, string>();
            }
            _properties[name] = value.ToString();
            // Overwriting an existing name keeps the count, so only a new 21st name exceeds the
            // cap; it is removed again before throwing, leaving 20.
            if (_properties.Count > 20)
            {
                _properties.Remove(name);
                throw new System.InvalidOperationException("Events are limited to 20 properties.");
            }

            return this;
        }


        public void Submit()
        {
            // Properties stay null if none were set.
            _telemetry.Submit(_name, _properties);
        }
    }
}
