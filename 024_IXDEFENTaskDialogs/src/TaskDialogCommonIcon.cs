/*
 * Built-in icon IDs that TaskDialog stores in pointer-sized icon fields through new
 * IntPtr((int)value). None is zero.
 */
namespace IXDEFEN.TaskDialogs
{
    public enum TaskDialogCommonIcon
    {
        None = 0,
        SuccessInDarkHeader = 0xFFF8,
        ErrorInDarkHeader = 0xFFF9,
        WarningInDarkHeader = 0xFFFA,
        ShieldInDarkHeader = 0xFFFB,
        Shield = 0xFFFC,
        Information = 0xFFFD,
        Error = 0xFFFE,
        Warning = 0xFFFF
    }
}
