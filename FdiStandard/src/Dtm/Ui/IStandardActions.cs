using System;

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Defines the handler called when the set of standard actions changes.
    /// </summary>
    /// <param name="newActionItemSet">The new set of standard action items.</param>
    public delegate void StandardActionsChangedHandler(FdiList<StandardActionItem> newActionItemSet);

    /// <summary>
    /// Provides the standard actions of a user interface.
    /// </summary>
    public interface IStandardActions
    {
        /// <summary>
        /// Gets the set of standard action items.
        /// </summary>
        FdiList<StandardActionItem> ActionItemSet { get; }

        /// <summary>
        /// Begins invoking a standard action.
        /// </summary>
        IAsyncResult BeginInvokeStandardAction(StandardActionId action, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes the invocation of a standard action.
        /// </summary>
        void EndInvokeStandardAction(IAsyncResult asyncResult);

        /// <summary>
        /// Occurs when the set of standard action items changes.
        /// </summary>
        event StandardActionsChangedHandler StandardActionItemSetChanged;
    }
}
