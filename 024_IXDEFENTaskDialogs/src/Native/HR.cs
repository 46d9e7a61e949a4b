/*
 * Result codes that the native task dialog functions and the callback return.
 */
namespace IXDEFEN.TaskDialogs.Native
{
    internal enum HR
    {
        S_OK = 0,
        S_FALSE
    }
}
