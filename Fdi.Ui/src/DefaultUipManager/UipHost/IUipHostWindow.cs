using Fdi.Frame;
using Fdi.Frame.Ui;
using Fdi.Ui.View;
using System;
using System.Globalization;
using System.Windows;

namespace Fdi.Ui.DefaultUipManager.UipHost
{
    /// <summary>
    /// The interface for UIP host window.
    /// </summary>
    public interface IUipHostWindow
    {
        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value> The title. </value>
        string Title { get; }

        /// <summary>
        /// Gets the UIP window handle.
        /// </summary>
        /// <value> The UIP window handle. </value>
        IntPtr UipWindowHandle { get; }

        /// <summary>
        /// A value indicating whether the window is displayed as a modal dialog.
        /// </summary>
        bool IsModal { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the UIP is enabled.
        /// </summary>
        /// <value> True if this object is UIP enabled, false if not. </value>
        /// <remarks> This flag can be used by UIPs to enable or disable user input. </remarks>
        bool IsUipEnabled { get; set; }

        /// <summary>
        /// Gets or sets the trace level.
        /// </summary>
        /// <value> The trace level. </value>
        TraceEventTypes TraceLevel { get; set; }

        /// <summary> Checks whether the caller's thread accesses the main UI thread. </summary>
        /// <returns> True if the caller's thread access check out, false if not. </returns>
        bool CheckAccess();

        /// <summary>
        /// Invokes the action in the context of the UI thread and blocks until it has finished.
        /// </summary>
        /// <param name="action"> The action. </param>
        void InvokeAction(Action action);

        /// <summary>
        /// Posts the action to the message queue that is bound to the UI thread and returns
        /// immediately.
        /// </summary>
        /// <param name="action"> The action. </param>
        void PostAction(Action action);

        /// <summary> Initializes this object. </summary>
        /// <param name="uipType">    Type of the uip. </param>
        /// <param name="title">      The title. </param>
        /// <param name="isModal">    True if this object is modal. </param>
        /// <param name="currentCulture"> The current culture. </param>
        /// <param name="currentCountry"> The current country. </param>
        /// <param name="continuation"> The continuation to execute on the calling thread when the
        /// window has been initialized.  See <see cref="Fdi.Ui.Presentation.ContinuationCallback"/>.</param>
        void InitializeAndShow(
            Type uipType,
            string title,
            bool isModal,
            CultureInfo currentCulture,
            RegionInfo currentCountry,
            Action<Exception> continuation);

        /// <summary> Starts up and activates the UIP. </summary>
        /// <param name="systemLabel">        The system label. </param>
        /// <param name="context">            The context. </param>
        /// <param name="initialTraceLevel"> The initial trace level. </param>
        /// <param name="continuation">      The continuation to execute on the UI thread when the UIP
        /// controller has started up the UI.  See <see
        /// cref="Fdi.Ui.Presentation.ContinuationCallback"/>.</param>
        void CreateAndShowUip(
            string systemLabel,
            Dtm.Ui.Context context,
            Frame.TraceEventTypes initialTraceLevel,
            Action<Exception> continuation);

        /// <summary>
        /// Requests that the user interface can be closed.
        /// </summary>
        /// <param name="continuation"> The continuation to execute on the UI thread when the close
        /// operation has been completed.  See <see
        /// cref="Fdi.Ui.Presentation.ContinuationCallback"/>.  The attached exception will be null if
        /// the close operation was successful or non-null if the close operation was unsuccessful.</param>
        void RequestClose(
            Action<Exception> continuation);

        /// <summary>
        /// Requests that the user interface be shutdown.
        /// </summary>
        /// <param name="continuation"> The continuation to execute if the UIP shuts down normally.
        /// Note if the UIP does not shut down normall, the continuation will never be executed.  See
        /// <see cref="Fdi.Ui.Presentation.ContinuationCallback"/>.</param>
        void Shutdown(
            Action continuation);

        /// <summary>
        /// Activates the window and displays it in front of all other windows.
        /// </summary>
        void Activate();

        /// <summary>
        /// Creates the message box to be displayed.
        /// </summary>
        /// <param name="messageBoxText"> Specifies the text to display.</param>
        /// <param name="caption">        Specifies the title bar caption to display.</param>
        /// <param name="button">         Specifies the buttons to display.</param>
        /// <param name="icon">           Specifies the icon to display.</param>
        /// <param name="defaultResult">  Specifies the default result of the message box.</param>
        /// <returns> The new message box. </returns>
        IMessageBox CreateMessageBox(
            string messageBoxText,
            string caption,
            MessageBoxButton button,
            MessageBoxImage icon,
            MessageBoxResult defaultResult);

        /// <summary>
        /// Shows to the progress dialog.  If the progress dialog is already shown, then the progress
        /// message status text is updated.
        /// </summary>
        /// <param name="message">        The progress message to be set.</param>
        /// <param name="cancelCallback"> The callback handler for the cancel button. If the cancel button
        /// is not to be displayed, this value shall be null.</param>
        /// <returns> The progress UI that can be used to stop the action that cancels the progress
        /// dialog. </returns>
        IProgressUi ShowProgress(
            string message,
            CancelEventHandler cancelCallback);

        /// <summary> Sets the window owner. </summary>
        /// <param name="childWindowHandle">  Handle of the child window. </param>
        /// <param name="ownerWindowHandle">  Handle of the owner window. </param>
        /// <exception cref="FdiException"> Thrown when a Fdi error condition occurs. </exception>
        void SetWindowOwner(IntPtr childWindowHandle, IntPtr ownerWindowHandle);
    }
}
