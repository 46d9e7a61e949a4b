/*
 * Bridges WPF's untyped ICommand to typed abstract CanExecute and Execute by casting the
 * parameter. It ties CanExecuteChanged to CommandManager.RequerySuggested, so WPF re-queries the
 * command whenever it suggests a requery.
 */
using System;
using System.Windows.Input;

namespace IXDEFEN.RocketApp.Commands
{
    public abstract class CommandBase<TParameter>
        : CommandInfo, ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public abstract bool CanExecute(TParameter parameter);

        public abstract void Execute(TParameter parameter);

        /// <summary>
        /// A parameter of another type makes this cast throw.
        /// </summary>
        bool ICommand.CanExecute(object parameter)
        {
            return CanExecute((TParameter)parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute((TParameter)parameter);
        }
    }
}
