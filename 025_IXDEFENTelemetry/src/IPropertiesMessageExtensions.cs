/*
 * Writes a message string under the given key through the indexer and returns the bag for
 * chaining.
 */
namespace IXDEFEN.Telemetry
{
    internal static class IPropertiesMessageExtensions
    {
        public static IProperties SetMessage(this IProperties properties, string name, string message)
        {
            properties[name] = message;

            return properties;
        }
    }
}
