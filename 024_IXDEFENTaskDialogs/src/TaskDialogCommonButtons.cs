/*
 * Bit flags for built-in buttons, so they combine. For example, Yes | No equals 6.
 */
using System;

namespace IXDEFEN.TaskDialogs
{
    [Flags]
    public enum TaskDialogCommonButtons
    {
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        Retry = 16,
        Close = 32
    }
}
