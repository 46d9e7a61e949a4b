/*
 * Elapsed time for one timer notification. Setting ResetElapsedTime makes the callback return
 * S_FALSE.
 */
using System;

namespace IXDEFEN.TaskDialogs
{
    public class TaskDialogTimeElapsedEventArgs : EventArgs
    {
        internal TaskDialogTimeElapsedEventArgs(TimeSpan elapsed)
        {
            ElapsedTime = elapsed;
        }

        public TimeSpan ElapsedTime { get; }

        public bool ResetElapsedTime { get; set; }
    }
}
