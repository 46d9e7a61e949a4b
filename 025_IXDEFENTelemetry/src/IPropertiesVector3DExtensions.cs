/*
 * Stores a three-int tuple as its ToString text, e.g. (1, 2, 3), under the fixed key "Vector 3D",
 * then returns the bag.
 */
using System;

namespace IXDEFEN.Telemetry
{
    internal static class IPropertiesVector3DExtensions
    {
        public static IProperties SetVector3D(this IProperties properties, Tuple<int, int, int> vector)
        {
            properties["Vector 3D"] = vector.ToString();

            return properties;
        }
    }
}
