using System;
using System.Windows.Input;

namespace ZenbeFen.FdiDtm.UserInterface.Commands
{
    /// <summary>
    /// A command that runs an action with its parameter; without a predicate it can always execute.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _Execute;
        private readonly Predicate<T> _CanExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute)
        {
            _Execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _CanExecute == null || _CanExecute((T)parameter);

        public void Execute(object parameter) => _Execute((T)parameter);
    }
}
