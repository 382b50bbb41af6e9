using Fdi.Frame;
using System;
using Fdi.Dtm.Ui;

namespace Fdi.Ui
{
	/// <summary>
	/// Provides methods to create windows and resources for interaction with the user of a device instance implemented in the FDI environment
	/// </summary>
    /// <remarks>This interface will be implemented by a device class provided by a device vendor.</remarks>
	public interface IDeviceInstanceUiManager
	{
		/// <summary>
		/// Begins an asynchronous operation to load a UID document from the DD, specified by a given UID node path
		/// </summary>
		/// <param name="editContext"></param>
		/// <param name="nodePath">the UID path to the UID document resource within the global UID document of the device</param>
		/// <param name="traceLevel">the level of trace information that the renderer produces</param>
		/// <param name="context"></param>
		/// <param name="customViewFactory">the view factory for creating custom controls to be substituted in the UID document.</param>
		/// <param name="asyncCallback">Async callback</param>
		/// <param name="asyncState">Status of the async operation</param>
		/// <returns>An asynchronous request</returns>
		IAsyncResult BeginCreateUidRenderer(IEditContext editContext, string nodePath, TraceEventTypes traceLevel, Context context, Ui.View.ViewsFactory customViewFactory, AsyncCallback asyncCallback, object asyncState);
		/// <summary>
		/// Finishes the operation to load a UID document from the DD
		/// </summary>
		/// <param name="asyncOperation">The asynchronous operation that returns a renderer of a UID document.</param>
		/// <returns>the UID document renderer for the UID document within the DD</returns>
		IUidRenderer EndCreateUidRenderer(IAsyncResult asyncOperation);
        /// <summary>
        /// Cancels the operation to load a UID document from the DD
        /// </summary>
        /// <param name="asyncOperation">The asynchronous operation that returns a renderer of a UID document.</param>
		void CancelCreateUidRenderer(IAsyncResult asyncOperation);

        /// <summary>
        /// Asynchronously creates the visual models for performing pending actions on a device NOT using specific commands in the command set.
        /// </summary>
        /// <param name="viewsFactory">a factory for provisioning custom views from UID documents</param>
        /// <param name="actionName">a name for the pending action</param>
		/// <param name="actionTitle">an optional title for the action</param>
        /// <param name="actionHelp">an optional help string for the action</param>
        /// <param name="actionType">the type of pending action</param>
		/// <param name="editContext">the edit context</param>
		/// <param name="asyncCallback">The asynchronous callback.</param>
        /// <param name="asyncState">A User-supplied object that distinguishes this operation from other operations</param>
        /// <param name="traceLevel">the level of detail to include in traces</param>
        /// <param name="context">the graphical context of the principal window</param>
        /// <returns>A handle to the asynchronous pending action creation operation</returns>
        IAsyncResult BeginCreatePendingAction(string actionName, string actionTitle, string actionHelp, Ui.Presentation.ActionType actionType, IEditContext editContext, TraceEventTypes traceLevel, Dtm.Ui.Context context, Ui.View.ViewsFactory viewsFactory, AsyncCallback asyncCallback, object asyncState);

        /// <summary>
        /// Represents the action of completing the asynchronous creation of the pending action models
        /// </summary>
        /// <param name="asyncResult">the handle to the pending action creation operation</param>
        /// <returns>the pending action object that enables to start and finish the pending action</returns>
        IPendingAction EndCreatePendingAction(IAsyncResult asyncResult);
	}
}
