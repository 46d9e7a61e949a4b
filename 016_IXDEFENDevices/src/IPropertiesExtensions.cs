/*
 * Typed accessors over IProperties that convert the stored object to the requested type, with
 * throwing and defaulting variants built on the try variant.
 */
using System;
using System.Collections.Generic;

namespace IXDEFEN.Devices
{
    public static class IPropertiesExtensions
    {
        public static bool TryGetValue<TValue>(this IProperties properties, PropertyKey key, out TValue value)
        {
            if (properties.TryGetValue(key, out var obj))
            {
                // Enum targets go through Enum.ToObject so a boxed integral value becomes the
                // enum; other types are unboxed or cast directly, which throws
                // InvalidCastException on a mismatch such as a boxed int read as long.
                if (typeof(TValue).IsEnum)
                {
                    value = (TValue)Enum.ToObject(typeof(TValue), obj);
                }
                else
                {
                    value = (TValue)obj;
                }

                return true;
            }

            value = default;
            return false;
        }

        public static TValue GetValue<TValue>(this IProperties properties, PropertyKey key)
        {
            if (properties.TryGetValue(key, out TValue value))
            {
                return value;
            }

            throw new KeyNotFoundException();
        }

        public static TValue GetValue<TValue>(this IProperties properties, PropertyKey key, TValue defaultValue)
        {
            if (properties.TryGetValue(key, out TValue value))
            {
                return value;
            }

            return defaultValue;
        }
    }
}
