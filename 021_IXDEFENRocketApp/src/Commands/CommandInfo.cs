/*
 * Abstract base holding a command's Title and Description, which only subclasses can set; Set
 * raises PropertyChanged so bound views update.
 */
using Caliburn.Micro;

namespace IXDEFEN.RocketApp.Commands
{
    public abstract class CommandInfo : PropertyChangedBase, ICommandInfo
    {
        private string _title;
        public string Title
        {
            get => _title;
            protected set => Set(ref _title, value);
        }

        private string _description;
        public string Description
        {
            get => _description;
            protected set => Set(ref _description, value);
        }
    }
}
