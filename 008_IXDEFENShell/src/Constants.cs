/*
 * Classic Windows path-length limit, used as the buffer capacity when pidls are converted to
 * paths.
 */
namespace IXDEFEN.Shell
{
    internal static class Constants
    {
        public const int MAX_PATH = 260;
    }
}
