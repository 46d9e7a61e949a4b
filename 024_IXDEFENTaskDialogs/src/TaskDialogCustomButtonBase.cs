/*
 * Display text and reported ID shared by button entries. Both are plain settable properties.
 */
namespace IXDEFEN.TaskDialogs
{
    public abstract class TaskDialogCustomButtonBase
    {
        public string Text { get; set; }

        public TaskDialogButtonID ID { get; set; }
    }
}
