/*
 * How custom buttons render. TaskDialog maps the two link styles onto separate TDF bits.
 */
namespace IXDEFEN.TaskDialogs
{
    public enum TaskDialogCustomButtonStyle
    {
        Button = 0,
        CommandLink = 1,
        PlainCommandLink = 2
    }
}
