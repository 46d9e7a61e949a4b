/*
 * Passes the link text, copied from native memory during the callback, to HyperlinkClicked
 * handlers.
 */
using System;

namespace IXDEFEN.TaskDialogs
{
    public class TaskDialogHyperlinkEventArgs : EventArgs
    {
        public TaskDialogHyperlinkEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }
}
