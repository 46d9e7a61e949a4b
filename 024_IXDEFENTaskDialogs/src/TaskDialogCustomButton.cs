/*
 * Concrete entry type used in both the custom button and radio button lists.
 */
using IXDEFEN.TaskDialogs.Native;

namespace IXDEFEN.TaskDialogs
{
    public class TaskDialogCustomButton : TaskDialogCustomButtonBase
    {
    }
}
