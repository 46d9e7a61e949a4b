/*
 * Holds the installer upgrade code GUID as a compile-time constant.
 */
namespace MacDrive
{
    public static class MacDriveMsiPackage
    {
        public const string UpgradeCode = "{B6916668-60EA-4EE6-AC3E-DA8989868EC0}";
    }
}
