/*
 * Same pattern for two ints: writes text such as (4, 5) under the fixed key "Vector" and returns
 * the bag.
 */
using System;

namespace IXDEFEN.Telemetry
{
    internal static class IPropertiesVectorExtensions
    {
        public static IProperties SetVector(this IProperties properties, Tuple<int, int> vector)
        {
            properties["Vector"] = vector.ToString();

            return properties;
        }
    }
}
