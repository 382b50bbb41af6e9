using System;

namespace Fdi.Dtm.Ui
{
    /// <summary>
    /// Defines the handler called when the set of application specific actions changes.
    /// </summary>
    /// <param name="newActionItemSet">The new set of application specific action items.</param>
    public delegate void ApplicationSpecificActionsChangedHandler(FdiList<ApplicationSpecificActionItem> newActionItemSet);

    /// <summary>
    /// Provides the application specific actions of a user interface.
    /// </summary>
    public interface IApplicationSpecificActions
    {
        /// <summary>
        /// Gets the set of application specific action items.
        /// </summary>
        FdiList<ApplicationSpecificActionItem> ApplicationSpecificActionItemSet { get; }

        /// <summary>
        /// Begins invoking an application specific action.
        /// </summary>
        IAsyncResult BeginInvokeApplicationSpecificAction(int action, AsyncCallback callback, object asyncState);

        /// <summary>
        /// Completes the invocation of an application specific action.
        /// </summary>
        void EndInvokeApplicationSpecificAction(IAsyncResult asyncResult);

        /// <summary>
        /// Occurs when the set of application specific action items changes.
        /// </summary>
        event ApplicationSpecificActionsChangedHandler ApplicationSpecificActionItemSetChanged;
    }
}
