using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.Managers;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using ZenbeFen.Infrastructure.LightInject;
using Fdt;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Frame;
using Fdt.Frame.Ui;
using JetBrains.Annotations;
using System;
using System.Windows;

namespace ZenbeFen.DtmAdapter.FdtLayer
{
    /// <summary>
    /// Represents an DTM User Interface manager.
    /// Can be used to open views in standalone windows or in a frame application.
    /// </summary>
    internal sealed partial class FdtFrameUi : DtmAdapterService, IFrameUi
    {
        // FIELDS

        private readonly Lazy<ProgressManager> _ProgressManager;
        private readonly Lazy<IOutgoingEventManager> _OutgoingEventManager;
        private readonly Lazy<IOutgoingCallManager> _OutgoingCallManager;

        // CONSTRUCTION

        /// <summary>
        /// Initializes a new instance of the <see cref="FdtFrameUi"/> class.
        /// </summary>
        /// <param name="env">The environment.</param>
        /// <param name="progressManager">The progress manager.</param>
        /// <param name="outgoingEventManager">The outgoing event manager.</param> 
        /// <param name="outgoingCallManager">The outgoing call manager.</param>
        public FdtFrameUi(
            [Inject] [NotNull] IDtmAdapterServiceEnvironment env,
            [Inject] [NotNull] Lazy<ProgressManager> progressManager,
            [Inject] [NotNull] Lazy<IOutgoingEventManager> outgoingEventManager,
            [Inject] [NotNull] Lazy<IOutgoingCallManager> outgoingCallManager)
            : base(env)
        {
            _ProgressManager = progressManager;
            _OutgoingEventManager = outgoingEventManager;
            _OutgoingCallManager = outgoingCallManager;
        }

        // PROPERTIES

        private ProgressManager ProgressManager => _ProgressManager.Value;
        private IOutgoingEventManager OutgoingEventManager => _OutgoingEventManager.Value;
        private IOutgoingCallManager OutgoingCallManager => _OutgoingCallManager.Value;
         
        // SERVICE API

        /// <summary> 
        /// Displays a messagebox. Is alternatively called with default button behavior.
        /// </summary>
        /// <param name="messageBoxText">The message text to be displayed.</param>
        /// <param name="caption">The message box caption.</param>
        /// <param name="button">The button to be displayed.</param>
        /// <param name="icon">The icon to be displayed.</param>
        /// <param name="defaultResult">The default result will be used if there is no FDT frame attached to the component.</param>
        /// <returns>A <see cref="T:System.Windows.MessageBoxResult"/> value identifying the result of a call.</returns>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            // Error messages bypass the dialog. They go out as an error event and always return OK
            // without asking the user.
            if (icon != MessageBoxImage.Error)
            {
                // A None default becomes the least committing choice for the buttons, for example
                // Cancel for OKCancel.
                var effectiveDefaultResult = defaultResult != MessageBoxResult.None ? defaultResult : GetDefaultMessageBoxResult(button);
                var messageBoxDocument = FdtUserDialogDocument.ToXml(
                    new FdtUserDialogDocument(messageBoxText, caption, button, icon, effectiveDefaultResult));

                var responseDocument = OutgoingCallManager.UserDialog(messageBoxDocument);
                
                // An empty reply from the frame is logged and turned into None, not parsed.
                if (String.IsNullOrEmpty(responseDocument))
                {
                    Logger.LogError(this, "Frame answers with an empty or null string to UserDialogMessage");
                    return MessageBoxResult.None;
                }

                return FdtUserDialogDocument.FromXml(responseDocument);
            }
            
            OutgoingEventManager.OnErrorMessage(caption + ": " + Environment.NewLine + messageBoxText);
            return MessageBoxResult.OK;
        }

        /// <summary> 
        /// Displays a progress of an ongoing operation.
        /// </summary>
        /// <param name="message">The message to indicate the current state of the progress.</param>
        /// <param name="cancelCallback">An optional cancel callback in case the displayed operation shall be cancelable.</param> 
        /// <returns>The displayed progress instance.</returns>
        public IProgressUi ShowProgress(string message, [CanBeNull] CancelEventHandler cancelCallback)
        {
            return ProgressManager.ShowProgress(message, cancelCallback);
        }

        // FRAME UI INTERFACE

        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText)
        {
            return ShowMessageBox(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
        }

        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption)
        {
            return ShowMessageBox(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
        }

        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Passing None here lets the default come from the buttons, not a fixed OK.
            return ShowMessageBox(messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);
        }

        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return ShowMessageBox(messageBoxText, caption, button, icon, MessageBoxResult.None);
        }

        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return ShowMessageBox(messageBoxText, caption, button, icon, defaultResult);
        }

        IProgressUi IFrameUi.ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            return ShowProgress(message, cancelCallback);
        }

        // METHODS

        /// <summary>
        /// Generates a default result.
        /// </summary>
        /// <param name="button">The displayed buttons.</param>
        /// <returns>Default result.</returns>
        private MessageBoxResult GetDefaultMessageBoxResult(MessageBoxButton button)
        {
            // The default is the cancelling or negative answer, except for OK-only boxes, which
            // have no other choice.
            switch (button)
            {
                case MessageBoxButton.OK:
                    return MessageBoxResult.OK;

                case MessageBoxButton.OKCancel:
                    return MessageBoxResult.Cancel;

                case MessageBoxButton.YesNo:
                    return MessageBoxResult.No;

                case MessageBoxButton.YesNoCancel:
                    return MessageBoxResult.Cancel;

                default:
                    return MessageBoxResult.Cancel;
            }
        }

        /// <summary>
        /// Provides the core callback method functionality for invoking <see cref="OpenUiFunctionAsync"/> asynchronously.
        /// </summary>
        /// <param name="function">The UI function to open.</param>
        /// <param name="asyncState">The user defined context.</param>
        /// <param name="callback">The callback.</param>
        /// <returns>An async result handle.</returns>
        IAsyncResult IFrameUi.BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState)
        {
            // The local function captures the requested UI function, so the manual operation opens
            // it when it runs.
            void ExecDelegate(ManualDtmOperation context) => OpenUiFunctionAsync(context, function);

            return StartManual(
                nameof(IFrameUi) + "." + nameof(IFrameUi.BeginOpenDtmUi),
                ExG.Core.Exec,
                ExecDelegate,
                callback,
                asyncState);

        }

        void IFrameUi.EndOpenDtmUi(IAsyncResult asyncResult)
        {
            // EndOpenDtmUi waits for the operation started by BeginOpenDtmUi, and any failure in
            // that operation comes out here.
            DtmOperation.End(asyncResult);
        }
    }
}
