using System;
using System.ComponentModel;
using System.Windows;

namespace Fdi.Frame.Ui
{
    /// <summary>
    /// UI related services of the host application
    /// </summary>
    public interface IFrameUi
    {
        /// <summary>
        /// Displays a message box.
        /// </summary>
        /// <param name="messageBoxText">A string that specifies the text to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        /// <remarks>
        /// Show Modal Dialog.<br />
        /// </remarks>
        MessageBoxResult ShowMessageBox(string messageBoxText);

        /// <summary>
        /// Displays a message box.
        /// </summary>
        /// <param name="messageBoxText">A string that specifies the text to display.</param>
        /// <param name="caption">A string that specifies the title bar caption to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        /// <remarks>
        /// Show Modal Dialog.<br />
        /// </remarks>
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption);

        /// <summary>
        /// Displays a message box that has a message and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A string that specifies the text to display.</param>
        /// <param name="caption">A string that specifies the title bar caption to display.</param>
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        /// <remarks>
        /// Show Modal Dialog.<br />
        /// </remarks>
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button);

        /// <summary>
        /// Displays a message box that has a message, title bar caption, button, and icon; and that returns a MessageBoxResult result.
        /// </summary>
        /// <param name="messageBoxText">A string that specifies the text to display.</param>
        /// <param name="caption">A string that specifies the title bar caption to display.</param>
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>
        /// <param name="icon">A MessageBoxImage value that specifies the icon to display.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        /// <remarks>
        /// Show Modal Dialog.<br />
        /// </remarks>
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);

        /// <summary>
        /// Displays a message box that has a message, title bar caption, button, and icon; and that returns a result.
        /// </summary>
        /// <param name="messageBoxText">A string that specifies the text to display.</param>
        /// <param name="caption">A string that specifies the title bar caption to display.</param>
        /// <param name="button">A MessageBoxButton value that specifies which button or buttons to display.</param>
        /// <param name="icon">A MessageBoxImage value that specifies the icon to display.</param>
        /// <param name="defaultResult">A MessageBoxResult value that specifies the default result of the message box.</param>
        /// <returns>A MessageBoxResult value that specifies which message box button is clicked by the user.</returns>
        /// <remarks>
        /// Show Modal Dialog.<br />
        /// </remarks>
        /// <remarks>
        /// If a host does not implement MessageBox, it should implement this method as <c>ShowMessageBox(messageBoxText, caption, button, icon)</c>
        /// </remarks>
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon,
                                    MessageBoxResult defaultResult);

        /// <summary>
        /// Creates a progress interface that allows a progress dialog's progress bar to be updated
        /// using the Value property.
        /// </summary>
        /// <param name="message">A message, displayed in the progress dialog, below the title bar and
        /// above the progress bar.</param>
        /// <param name="cancelCallback">The callback function that notifies when to cancel some action.</param>
        /// <returns>An interface that allows a progress dialog's progress bar to be updated.</returns>
        IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback);

        /// <summary>
        /// Starts opening the DTM user interface identified by functionId without waiting for it;
        /// the callback is invoked with asyncState when the open completes, and the returned
        /// IAsyncResult must be passed to EndOpenDtmUi.
        /// </summary>
        System.IAsyncResult BeginOpenDtmUi(System.Guid functionId, System.AsyncCallback callback, object asyncState);
        /// <summary>
        /// Completes a BeginOpenDtmUi call and returns the InvokeId of the opened user interface,
        /// which is the handle later passed to BeginCloseDtmUi to close that same screen.
        /// </summary>
        Fdi.InvokeId EndOpenDtmUi(System.IAsyncResult asyncResult);

        /// <summary>
        /// Starts closing the user interface identified by an InvokeId obtained from EndOpenDtmUi;
        /// the callback and asyncState follow the same pattern as the open pair.
        /// </summary>
        System.IAsyncResult BeginCloseDtmUi(Fdi.InvokeId invokeId, System.AsyncCallback callback, object asyncState);
        /// <summary>
        /// Completes a BeginCloseDtmUi call; it takes only the IAsyncResult returned by that begin
        /// call and yields no value.
        /// </summary>
        void EndCloseDtmUi(System.IAsyncResult asyncResult);

        /// <summary>
        /// Starts opening the DTM user interface for functionId as a modal screen. Unlike
        /// BeginOpenDtmUi, its end method returns no InvokeId, so the caller gets no handle for
        /// BeginCloseDtmUi.
        /// </summary>
        System.IAsyncResult BeginOpenDtmUiModal(System.Guid functionId, System.AsyncCallback callback, object asyncState);
        /// <summary>
        /// Completes a BeginOpenDtmUiModal call; it returns nothing, so the end of the modal screen
        /// is learnt only through this completion.
        /// </summary>
        void EndOpenDtmUiModal(System.IAsyncResult asyncResult);
    }
}
