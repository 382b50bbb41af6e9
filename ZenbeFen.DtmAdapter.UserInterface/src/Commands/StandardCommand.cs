namespace ZenbeFen.DtmAdapter.UserInterface.Commands
{
    using System;
    using System.Windows.Input;
    using Fdt;
    using Fdt.Dtm.CommonComponent.Contract;
    using Dtm = Fdt.Dtm;


    /// <summary>
    /// Represents a command for standard actions.
    /// </summary>
    internal sealed class StandardCommand : ICommand
    {
        /// <summary>
        /// Wraps one standard action item as a WPF command, in the same way CustomCommand does for
        /// application-specific actions.
        /// </summary>
        private readonly Dtm.Ui.IStandardActions _StandardActions;
        private readonly string _Label;
        private readonly IDtmLogger _Logger;
        private readonly Dtm.Functions.StandardActionItem _ActionItem;


        /// <summary>
        /// Initializes a new instance of the <see cref="StandardCommand"/> type.
        /// </summary>
        /// <param name="standardActions">
        /// The standard actions.
        /// </param>
        /// <param name="actionItem">
        /// The action item.
        /// </param>
        /// <param name="localizedLabel">
        /// The localized label.
        /// </param>
        /// <param name="logger">
        /// The logger.
        /// </param>
        public StandardCommand(Dtm.Ui.IStandardActions standardActions, Dtm.Functions.StandardActionItem actionItem, string localizedLabel, IDtmLogger logger)
        {
            _StandardActions = standardActions;
            _ActionItem = actionItem;
            _Label = localizedLabel;
            _Logger = logger;
        }


        public bool CanExecute(object parameter)
        {
            // Enabled is read on every query, but CanExecuteChanged is never raised here, so a
            // change to Enabled is not signalled to bound controls.
            return _ActionItem.Enabled;
        }


        public void Execute(object parameter)
        {
            try
            {
                // Only FdtOperationFailedException is logged and swallowed; any other exception
                // reaches the caller of Execute.
                _StandardActions.InvokeStandardAction(_ActionItem.ActionId);
            }
            catch (FdtOperationFailedException ex)
            {
                _Logger.LogWarning(this, ex, "Exception when executing a standard action.");
            }
        }


        public override string ToString()
        {
            return _Label;
        }


        public event EventHandler CanExecuteChanged;
    }
}
