/*
 * Connects a control to an action: Command wraps a parameterless action, Command<T> casts the
 * parameter to T first, and both run only while IsEnabled is true. Each change of IsEnabled raises
 * CanExecuteChanged, so a bound control reads CanExecute again and enables or disables itself.
 */
using System;
using System.Windows.Input;

namespace ZenbeFen.DtmManager.Environment.Mvvm
{
    /// <summary>
    /// A command that runs an action while IsEnabled is set.
    /// </summary>
    public class Command : ICommand
    {
        private readonly Action<object> _Execute;
        /// <summary>
        /// False by default, so a new command does nothing until it is enabled.
        /// </summary>
        private bool _IsEnabled;

        public Command(Action execute) : this(_ => execute())
        {
        }

        protected Command(Action<object> execute)
        {
            _Execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool IsEnabled
        {
            get => _IsEnabled;
            set
            {
                if (_IsEnabled == value)
                    return;
                _IsEnabled = value;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter) => IsEnabled;

        public void Execute(object parameter)
        {
            if (IsEnabled)
                _Execute(parameter);
        }
    }

    /// <summary>
    /// A command that hands its parameter to the action.
    /// </summary>
    public class Command<T> : Command
    {
        /// <summary>
        /// A parameter of another type throws InvalidCastException here.
        /// </summary>
        public Command(Action<T> execute) : base(parameter => execute((T)parameter))
        {
        }
    }
}
