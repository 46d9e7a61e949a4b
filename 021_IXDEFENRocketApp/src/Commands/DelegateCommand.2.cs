/*
 * Adds typed constructors to DelegateCommand by wrapping typed callbacks in lambdas that cast the
 * object parameter to TParameter before invoking them.
 */
using System;

namespace IXDEFEN.RocketApp.Commands
{
    public class DelegateCommand<TParameter>
        : DelegateCommand
    {
        /// <summary>
        /// The parameterless overloads ignore the command parameter and pass straight through to
        /// the base.
        /// </summary>
        public DelegateCommand(Action executeCallback)
            : base(executeCallback)
        { }

        public DelegateCommand(Action<TParameter> executeCallback)
            : base(parameter => executeCallback((TParameter)parameter))
        { }

        public DelegateCommand(Action executeCallback, Func<bool> canExecuteCallback)
            : base(executeCallback, canExecuteCallback)
        { }

        public DelegateCommand(Action<TParameter> executeCallback, Func<TParameter, bool> canExecuteCallback)
            : base(parmeter => executeCallback((TParameter)parmeter), parameter => canExecuteCallback((TParameter)parameter))
        { }
    }
}
