/*
 * Gives ButtonClicked handlers the clicked ID. Setting Cancelled turns the callback's answer into
 * S_FALSE.
 */
using System;

namespace IXDEFEN.TaskDialogs
{
    public class TaskDialogButtonClickedEventArgs : EventArgs
    {
        public TaskDialogButtonClickedEventArgs(TaskDialogButtonID buttonID)
        {
            ButtonID = buttonID;
        }

        public TaskDialogButtonID ButtonID { get; }

        public bool Cancelled { get; set; }
    }
}
