/*
 * The internal constructor and setters mean only code inside this assembly, such as Show, fills in
 * the button, radio and checkbox outcomes.
 */
namespace IXDEFEN.TaskDialogs
{
    public class TaskDialogResult
    {
        internal TaskDialogResult()
        {

        }

        public TaskDialogButtonID ButtonResult { get; internal set; }

        public TaskDialogButtonID RadioButtonResult { get; internal set; }

        public bool VerificationFlagChecked { get; internal set; }
    }
}
