/*
 * A string-to-string property bag whose writes accept any object, store its ToString text, and
 * reject keys over 150 characters or values over 8192. The public Add routes through the explicit
 * IProperties.Add so both share one check and both return the bag for chaining. A null value
 * throws at ToString before validation runs.
 */
using System;
using System.Collections.Generic;

namespace IXDEFEN.Telemetry
{
    public class Properties : Dictionary<string, string>,IProperties
    {
        new public object this[string key]
        {
            get => base[key];
            set
            {
                ValidateKeyValue(key, value.ToString());
                base[key] = value.ToString();
            }
        }
        public IProperties Add(string key, object value)
        {
            ((IProperties)this).Add(key, value.ToString());

            return this;
        }

        IProperties IProperties.Add(string key, string value)
        {
            ValidateKeyValue(key, value);
            // base.Add throws on a duplicate key, while the indexer setter overwrites.
            base.Add(key, value);

            return this;
        }
        private void ValidateKeyValue(string key,string value)
        {
            if (key.Length > 150)//first we have 150 limits for keys then 8*1024=8192 chars limit for values
            {
                throw new InvalidOperationException($"{key} - {value} \nProperty keys are limited to 150 characters.");
            }
            if (value.Length > 8192)
            {
                throw new InvalidOperationException($"{key} - {value} \nProperty values are limited to 8192 characters.");
            }
        }
    }
}
