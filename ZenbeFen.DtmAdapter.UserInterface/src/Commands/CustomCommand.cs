namespace ZenbeFen.DtmAdapter.UserInterface.Commands
{
    using System;
    using System.Windows.Input;
    using Fdt;
    using Fdt.Dtm.CommonComponent.Contract;
    using Dtm = Fdt.Dtm;


    /// <summary>
    /// Represents a command for custom actions.
    /// </summary>
    internal sealed class CustomCommand : ICommand
    {
        /// <summary>
        /// Wraps one application-specific action item so it can be bound as a WPF command; the
        /// label is what ToString shows.
        /// </summary>
        private readonly Dtm.Ui.IApplicationSpecificActions _CustomActions;
        private readonly string _Label;
        private readonly IDtmLogger _Logger;
        private readonly Dtm.Functions.ApplicationSpecificActionItem _ActionItem;


        /// <summary>
        /// Initializes a new instance of the <see cref="CustomCommand"/> type.
        /// </summary>
        /// <param name="customActions">
        /// The custom actions.
        /// </param>
        /// <param name="actionItem">
        /// The action item.
        /// </param>
        /// <param name="label">
        /// The label.
        /// </param>
        /// <param name="logger">
        /// The logger.
        /// </param>
        public CustomCommand(Dtm.Ui.IApplicationSpecificActions customActions, Dtm.Functions.ApplicationSpecificActionItem actionItem, string label, IDtmLogger logger)
        {
            _CustomActions = customActions;
            _ActionItem = actionItem;
            _Label = label;
            _Logger = logger;
        }


        public bool CanExecute(object parameter)
        {
            // Enabled is read on every query, but CanExecuteChanged is never raised here, so WPF
            // only asks again when it requeries on its own.
            return _ActionItem.Enabled;
        }


        public void Execute(object parameter)
        {
            try
            {
                // Only FdtOperationFailedException is logged and swallowed; any other exception
                // reaches the caller of Execute.
                _CustomActions.InvokeApplicationSpecificAction(_ActionItem.ActionId);
            }
            catch (FdtOperationFailedException ex)
            {
                _Logger.LogWarning(this, ex, "Exception when executing a custom action.");
            }
        }


        public event EventHandler CanExecuteChanged;


        public override string ToString()
        {
            return _Label;
        }
    }
}
