/*
 * Holds the fixed stream name that HfsVolume opens to read counts.
 */
namespace MacDrive
{
    internal static class HfsStream
    {
        public const string HFS_INFORMATION_STREAM_FILENAME = @"{4DD19184-ACE2-11CF-BBF2-444553540000}";
    }

}
