/*
 * Builds a command from callbacks. Every constructor funnels into the two-delegate one, adapting
 * parameterless callbacks with lambdas that drop the parameter and defaulting can-execute to
 * always true. CanExecute and Execute just invoke the stored delegates.
 */
using System;

namespace IXDEFEN.RocketApp.Commands
{
    public class DelegateCommand : CommandBase<object>
    {
        private Func<object, bool> _canExecuteCallback;
        private Action<object> _executeCallback;

        public DelegateCommand(Action executeCallback)
            : this(executeCallback, () => true)
        { }

        public DelegateCommand(Action<object> executeCallback)
            : this(executeCallback, parameter => true)
        { }

        public DelegateCommand(Action executeCallback, Func<bool> canExecuteCallback)
            : this(parameter => executeCallback.Invoke(), parmeter => canExecuteCallback.Invoke())
        { }

        /// <summary>
        /// A null callback is stored as given and fails only when its method is invoked.
        /// </summary>
        public DelegateCommand(Action<object> executeCallback, Func<object, bool> canExecuteCallback)
        {
            _executeCallback = executeCallback;
            _canExecuteCallback = canExecuteCallback;
        }

        public override bool CanExecute(object parameter)
        {
            return _canExecuteCallback.Invoke(parameter);
        }

        public override void Execute(object parameter)
        {
            _executeCallback.Invoke(parameter);
        }
    }
}
