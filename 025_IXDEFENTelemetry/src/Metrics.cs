/*
 * A string-to-double dictionary that rejects keys longer than 150 characters whenever a value is
 * written through its indexer or Add; Add returns the dictionary itself for chaining.
 */
using System;
using System.Collections.Generic;

namespace IXDEFEN.Telemetry
{
    public class Metrics : Dictionary<string, double>, IMetrics
    {
        /// <summary>
        /// Hides the base indexer so reads pass straight through but writes are checked first.
        /// </summary>
        new public double this[string key]
        {
            get => base[key];
            set
            {
                ValidateKeyValue(key, value);
                base[key] = value;
            }
        }

        public IMetrics Add(string key, double value)
        {
            ValidateKeyValue(key, value);
            // base.Add throws on a duplicate key, whereas the indexer setter overwrites.
            base.Add(key, value);

            return this;
        }

        private void ValidateKeyValue(string key, double value)
        {
            if (key.Length > 150)//like property we have 150 limits for keys
            {
                throw new InvalidOperationException($"{key} - {value}: \nMetric key length is limited to 150 characters.");
            }
        }
    }
}
