/*
 * Adapts the generic RelayCommand<object> into an untyped command, passing the execute action and
 * an optional can-execute predicate straight to the base.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZenbeFen.FdiDtm.UserInterface.Commands
{
    [SuppressMessage("ReSharper", "HeapView.BoxingAllocation")]
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action<object> execute) : base(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute) : base(execute, canExecute)
        {
        }
    }
}
