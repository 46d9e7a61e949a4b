/*
 * Holds event properties as strings, with a cap on how many distinct names are kept.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace IXDEFEN.Telemetry
{
    internal class EventProperties : Dictionary<string, string>, IEventProperties
    {
        private const int MaxPropertyCount = 20;

        public IEventProperties Add(string name, object value)
        {
            // Once 20 names are stored, new names are dropped with a warning, but existing names
            // can still be overwritten.
            if (this.Count >= MaxPropertyCount && !this.ContainsKey(name)) {
                Trace.TraceWarning($"Events are limited to {MaxPropertyCount} properties."
                +                  $" The property \"{name}\" will be ignored.");
                return this;
            }

            this[name] = value.ToString();

            return this;
        }
    }
}
