/*
 * Stores a byte as its decimal text under the given key and returns the bag for chaining.
 */
namespace IXDEFEN.Telemetry
{
    internal static class IPropertiesByteExtensions
    {
        public static IProperties SetByteMetrics(this IProperties properties, string name, byte x)
        {
            properties[name] = x.ToString();

            return properties;
        }
    }
}
