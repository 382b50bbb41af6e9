/*
 * Adapts two delegates to the WPF ICommand interface. Execute passes the command parameter to the
 * action. CanExecute passes it to the predicate, or returns true when no predicate was given.
 */
using System;
using System.Windows.Input;

namespace Fdi.Ui.Common
{
    public class DelegateCommand : ICommand
    {
        private readonly Predicate<object> _canExecute;
        private readonly Action<object> _execute;

        public event EventHandler CanExecuteChanged;

        public DelegateCommand(Action<object> execute)
            : this(execute, null)
        { }

        public DelegateCommand(Action<object> execute, Predicate<object> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            if (_canExecute == null)
            {
                return true;
            }
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// The owner calls this when the predicate's answer may have changed, because bound
        /// controls re-query CanExecute only when this event is raised.
        /// </summary>
        public void FireCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }
    }
}
