// Stand-in for Prism (Prism.Commands.DelegateCommand), written for this app from its callers.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _executeMethod;

        public DelegateCommand(Action executeMethod) => _executeMethod = executeMethod;

        event EventHandler ICommand.CanExecuteChanged { add { } remove { } }
        bool ICommand.CanExecute(object parameter) => true;
        void ICommand.Execute(object parameter) => _executeMethod();
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _executeMethod;

        public DelegateCommand(Action<T> executeMethod) => _executeMethod = executeMethod;

        event EventHandler ICommand.CanExecuteChanged { add { } remove { } }
        bool ICommand.CanExecute(object parameter) => true;
        // Like Prism: the parameter is cast to T (null gives default).
        void ICommand.Execute(object parameter) => _executeMethod(parameter == null ? default : (T)parameter);
    }
}
