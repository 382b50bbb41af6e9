using Fdi.Ui.Presentation;
using System;
using System.Windows;
using System.Windows.Threading;

namespace Fdi.Ui
{
	/// <summary>Provides methods to create windows for a device to present a device HMI.</summary>
	public interface IDeviceWindowFactory
	{
        /// <summary>Gets the dispatcher to synchronize access to Function UIP user interface components.  
        /// Function UIP components shall not access user interface components directly, instead invoke
        /// the Dispatcher.BeginInvoke or Dispatcher.Invoke methods to call into the UI component on the UI thread.</summary>
        Dispatcher Dispatcher { get; }

		/// <summary>Begins an asynchronous operation to create a window for the device the user for edition of parameters</summary>
		/// <param name="nodePath">the UID path of the container that provides layout information for the new window</param>
		/// <param name="nodeLabel">the label for the window, to be used in case the UID does not define a label for 
		/// the edit window resource</param>
		/// <param name="editContextOfInvokingWindow">the edit context of the window that creates a new edit window</param>
		/// <param name="layoutSettings">partial information about the layout of the user interface components in the new window</param>
		/// <param name="asyncCallback">Async callback</param>
		/// <param name="asyncState">Status of the async operation</param>
		/// <returns>An asynchronous request</returns>
		IAsyncResult BeginCreateEddWindow(string nodePath, string nodeLabel, string nodeHelp, IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings, AsyncCallback asyncCallback, object asyncState);
		/// <summary>Finishes the operation to create a window for the device</summary>
		/// <param name="asyncResult">The object with the result of the create operation.</param>
		/// <returns>The recently created window for a device edit window.</returns>
		IEddWindow EndCreateEddWindow(IAsyncResult asyncResult);

        /// <summary>Begins an asynchronous operation to create a dialog box for the device for edition of parameters</summary>
        /// <param name="nodePath">The UID path of the container that provides layout information for the new window</param>
        /// <param name="nodeLabel">The label for the window, to be used in case the UID does not define a label for the edit window resource</param>
        /// <param name="editContextOfInvokingWindow">the edit context of the window that creates a new edit window</param>
        /// <param name="layoutSettings">partial information about the layout of the user interface components in the new window</param>
        /// <param name="asyncCallback">Async callback</param>
        /// <param name="asyncState">Status of the async operation</param>
        /// <returns>An asynchronous request</returns>
        IAsyncResult BeginCreateEddDialog(string nodePath, string nodeLabel, string nodeHelp, IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings, AsyncCallback asyncCallback, object asyncState);

        /// <summary>Finishes the operation to create a dialog box for a device edit window</summary>
        /// <param name="asyncResult">The object with the result of the create operation.</param>
        /// <returns>The recently created dialog for a device edit window.</returns>
        IEddDialog EndCreateEddDialog(IAsyncResult asyncResult);
        
        /// <summary>Begins an asynchronous operation to create a dialog box for performing a pending action</summary>
        /// <param name="nodePath">the UID path of the container that provides layout information for the new window</param>
        /// <param name="nodeLabel">the label for the window, to be used in case the UID does not define a label for the edit window resource</param>
		/// <param name="actionType"></param>
		/// <param name="pendingActionControl">The control that provides methods to perform the starting and finalizing actions on a start/finalize action operation</param>
        /// <param name="editContextOfInvokingWindow">the edit context of the window that creates a new edit window</param>
        /// <param name="layoutSettings">partial information about the layout of the user interface components in the new window</param>
        /// <param name="asyncCallback">Async callback</param>
        /// <param name="asyncState">Status of the async operation</param>
        /// <returns>An asynchronous request</returns>
        IAsyncResult BeginCreatePendingActionDialog(string nodePath, string nodeLabel, string nodeHelp, ActionType actionType, IPendingActionControl pendingActionControl, IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings, AsyncCallback asyncCallback, object asyncState);
        
        /// <summary>Finishes the operation to create a dialog box for performing a pending action on a device</summary>
        /// <param name="asyncResult">The object with the result of the create operation.</param>
        /// <returns>The recently created dialog for performing a pending action on a device.</returns>
        IPendingActionDialog EndCreatePendingActionDialog(IAsyncResult asyncResult);
        
		/// <summary>Begins an asynchronous operation to notify the manager of the UIP window being activated</summary>
		/// <param name="uipWindow">the window that has been opened</param>
		/// <param name="asyncCallback">Async callback</param>
		/// <param name="asyncState">Status of the async operation</param>
		/// <returns>An asynchronous request</returns>
		IAsyncResult BeginUipWindowOpened(IRemoteUipWindow uipWindow, AsyncCallback asyncCallback, object asyncState);
        /// <summary>Finishes the operation to notify that the UIP window has been activated</summary>
        /// <param name="asyncResult">The object with the result of the operation.</param>
        void EndUipWindowOpened(IAsyncResult asyncResult);

        /// <summary>Begins an asynchronous operation to notify the manager of the UIP window being closed</summary>
        /// <param name="uipWindow">the window that has been closed</param>
        /// <param name="asyncCallback">Async callback</param>
        /// <param name="asyncState">Status of the async operation</param>
        /// <returns>An asynchronous request</returns>
        IAsyncResult BeginUipWindowClosed(IRemoteUipWindow uipWindow, AsyncCallback asyncCallback, object asyncState);

        /// <summary>Finishes the operation to notify that the UIP window has been closed</summary>
        /// <param name="asyncResult">The object with the result of the operation.</param>
        void EndUipWindowClosed(IAsyncResult asyncResult);

        /// <summary>Begins an asynchronous operation to notify the manager of a new pop-up window being activated</summary>
        /// <param name="messageBoxWindowHandle">the HWND of the message pop-up window</param>
        /// <param name="owner">The UIP window that created the modal dialog</param>
        /// <param name="asyncCallback">Async callback</param>
        /// <param name="asyncState">Status of the async operation</param>
        /// <returns>An asynchronous request</returns>
        IAsyncResult BeginMessageBoxOpened(IntPtr messageBoxWindowHandle, IRemoteUipWindow owner, AsyncCallback asyncCallback, object asyncState);

        /// <summary>Finishes the operation to notify that the message is closed</summary>
        /// <param name="asyncResult">The object with the result of the operation.</param>
        void EndMessageBoxOpened(IAsyncResult asyncResult);

        /// <summary>Begins an asynchronous operation to notify the manager of a new pop-up window being closed</summary>
        /// <param name="messageBoxWindowHandle">the HWND of the message pop-up window</param>
        /// <param name="owner">The UIP window that created the modal dialog</param>
        /// <param name="asyncCallback">Async callback</param>
        /// <param name="asyncState">Status of the async operation</param>
        /// <returns>An asynchronous request</returns>
        IAsyncResult BeginMessageBoxClosed(IntPtr messageBoxWindowHandle, IRemoteUipWindow owner, AsyncCallback asyncCallback, object asyncState);

        /// <summary>Finishes the operation to notify that the message is closed</summary>
        /// <param name="asyncResult">The object with the result of the operation.</param>
        void EndMessageBoxClosed(IAsyncResult asyncResult);
        
        /// <summary>Begins an asynchronous call to show a message or a modal dialog to the user</summary>
		/// <param name="kind">Kind of message to show: dialog or pop-up message</param>
		/// <param name="icon">the icon for the message box</param>
		/// <param name="buttons">the buttons to display in the message box</param>
		/// <param name="editContextOfInvokingWindow">The edit context of the invoker. Or null if not invoked from an EDD window</param>
		/// <param name="args">the variable list of parameters for formatting the message if it has an error code</param>
		/// <param name="asyncCallback">Async callback</param>
		/// <param name="asyncState">Status of the async operation</param>
		/// <returns>An asynchronous request</returns>
		IAsyncResult BeginShowMessageBox(MessageBoxKind kind, MessageBoxImage icon, MessageBoxButton buttons, IEditContext editContextOfInvokingWindow, object[] args, AsyncCallback asyncCallback, object asyncState);

		/// <summary>Starts an asynchronous call to a modal dialog to the host application, returns the http://msdn.microsoft.com/en-us/library/system.windows.messageboxresult.aspx</summary>
		/// <param name="asyncResult">The object with the result of the operation.</param>
		/// <returns>one of the values of MessageBoxResult.</returns>
		MessageBoxResult EndShowMessageBox(IAsyncResult asyncResult);

        /// <summary>Begins an asynchronous call to create a modal dialog for importing a document into the application</summary>
        /// <param name="owner">the window that requests the import operation</param>
        /// <param name="suggestedFileName">the suggested name for the file to import</param>
        /// <param name="filter">the filter specification for the operation</param>
        /// <param name="suggestedFilterIndex">the suggested filter for the import file</param>
        /// <param name="callback">Async callback</param>
        /// <param name="asyncState">Status of the async operation</param>
        /// <returns>an IFileDialog that represents a platform-agnostic file dialog</returns>
        IAsyncResult BeginCreateImportFileDialog(IRemoteUipWindow owner, string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState);

        /// <summary>Finishes an asynchronous call to create a modal dialog for importing a document into the application</summary>
        /// <param name="asyncResult">The object with the result of the operation.</param>
        /// <returns>an ImportFile object with the user selections</returns>
        IFileDialog EndCreateImportFileDialog(IAsyncResult asyncResult);

        /// <summary>Begins an asynchronous call to create a modal dialog for exporting a document from the application</summary>
        /// <param name="owner">the window that requests the export file operation</param>
        /// <param name="suggestedFileName">the suggested name for the file to export</param>
        /// <param name="filter">the filter specification for the operation</param>
        /// <param name="suggestedFilterIndex">the suggested filter for the export file</param>
        /// <param name="callback">Async callback</param>
        /// <param name="asyncState">Status of the async operation</param>
        /// <returns>an FileDialog object with the user selections</returns>
        IAsyncResult BeginCreateExportFileDialog(IRemoteUipWindow owner, string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState);

        /// <summary>Finishes an asynchronous call to create a modal dialog for exporting a document from the application</summary>
        /// <param name="asyncResult">The object with the result of the operation.</param>
        /// <returns>an FileDialog object with the user selections</returns>
        IFileDialog EndCreateExportFileDialog(IAsyncResult asyncResult);
    }
}
