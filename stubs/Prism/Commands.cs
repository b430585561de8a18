// Stand-in for Prism (Prism.Commands): commands that run a delegate.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        /// <summary>
        /// Prism throws ArgumentNullException on a null delegate; this stub accepts it and fails
        /// only on Execute.
        /// </summary>
        public DelegateCommand(Action executeMethod) { _execute = executeMethod; }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute();
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        public DelegateCommand(Action<T> executeMethod) { _execute = executeMethod; }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => _execute((T)parameter);
    }
}

namespace Prism.Services.Dialogs
{
    /// <summary>Only the namespace is imported by the module.</summary>
    public interface IDialogService { }
}
