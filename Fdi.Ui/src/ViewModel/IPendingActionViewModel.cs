using Fdi.Ui.ViewModel.PendingAction;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Fdi.Ui.ViewModel
{
    /// <summary> Interface for pending action view model. </summary>
    public interface IPendingActionViewModel : IViewModelBase
    {
        /// <summary> Gets the prompt. </summary>
        /// <value> The prompt. </value>
        String Prompt { get; }

        /// <summary> Gets the abort command. </summary>
        /// <value> The abort command. </value>
        ICommand AbortCommand { get;}

        /// <summary> Gets the next command. </summary>
        /// <value> The next command. </value>
        ICommand NextCommand { get;}

        /// <summary> Gets the buttons. </summary>
        /// <value> The buttons. </value>
        IEnumerable<ButtonViewModel> Buttons { get; }

        /// <summary> Gets a value indicating whether this object is executing nested action. </summary>
        /// <value> True if this object is executing nested action, false if not. </value>
        bool IsExecutingNestedAction { get; }

        /// <summary> Gets a value indicating whether this object is enabled. </summary>
        /// <value> True if this object is enabled, false if not. </value>
        bool IsEnabled { get; }

        /// <summary> Gets the current action request. </summary>
        /// <value> The current action request. </value>
        ActionRequestViewModel CurrentActionRequest { get; }

        /// <summary> Gets the pending action help icon. </summary>
        /// <value> The pending action help icon. </value>
        object PendingActionHelpIcon { get; }
    }
}
