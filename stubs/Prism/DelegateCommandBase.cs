// Stand-in for Prism 4's Microsoft.Practices.Prism.Commands.DelegateCommandBase: an ICommand that
// calls the given delegates (object parameter).
using System;
using System.Windows.Input;

namespace Microsoft.Practices.Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        private readonly Action<object> executeMethod;
        private readonly Func<object, bool> canExecuteMethod;

        protected DelegateCommandBase(Action<object> executeMethod, Func<object, bool> canExecuteMethod)
        {
            this.executeMethod = executeMethod;
            this.canExecuteMethod = canExecuteMethod;
        }

        // never raised: the callers do not ask for a re-query
        public event EventHandler CanExecuteChanged { add { } remove { } }

        protected void Execute(object parameter)
        {
            executeMethod(parameter);
        }

        void ICommand.Execute(object parameter)
        {
            Execute(parameter);
        }

        bool ICommand.CanExecute(object parameter)
        {
            return canExecuteMethod(parameter);
        }
    }
}
