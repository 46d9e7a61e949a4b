/*
 * No, normal or marquee progress bar. TaskDialog represents these with two TDF bits.
 */
namespace IXDEFEN.TaskDialogs
{
    public enum TaskDialogProgressBarStyle
    {
        None = 0,
        Standard = 1,
        Marquee = 2
    }
}
