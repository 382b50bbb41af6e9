/*
 * Serves the frame UI calls a DTM makes by relaying them to the GUI side. Message boxes are
 * serialized as request messages and sent synchronously through the GUI connector, and the answer
 * comes back as a deserialized response. Opening a UI function starts a manual operation on
 * ExG.Gui.Exec. The work of that operation sends an open request through the DTM UI messaging API
 * and then completes or fails the operation from the send callback. Progress display, closing a UI
 * and modal opening all throw NotSupportedException.
 */
namespace ZenbeFen.DtmAdapter.UserInterface.GuiFunctionManagement
{
    using System;
    using System.Linq;
    using System.Windows;
    using ZenbeFen.DtmAdapter;
    using ZenbeFen.DtmAdapter.Core;
    using ZenbeFen.DtmAdapter.Extensions;
    using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
    using ZenbeFen.DtmAdapter.Managers.FunctionManagement.Messages;
    using ZenbeFen.FdiDtm.Core.Extensions;
    using ZenbeFen.Infrastructure;
    using ZenbeFen.Infrastructure.LightInject;
    using Fdt;
    using Fdt.Dtm;
    using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Fdt.Dtm.Functions;
    using Fdt.Frame.Ui;


    /// <summary>
    /// Represents the frame UI vendor API.
    /// </summary>
    internal sealed class FrameUi : GuiAdapterServiceComponent, IFrameUi
    {
        /// <summary>
        /// The messaging API is resolved on the first read of DtmUiMessaging rather than at
        /// construction, and Lazy returns that same instance on every later read.
        /// </summary>
        private readonly Lazy<IDtmUiMessaging> _DtmUiMessaging;


        /// <summary>
        /// Initializes a new instance of the <see cref="FrameUi"/> type.
        /// </summary>
        /// <param name="env">
        /// The environment.
        /// </param>
        /// <param name="dtmUiMessaging">
        /// The DTM UI messaging.
        /// </param>
        public FrameUi(
            [Inject] IGuiAdapterEnvironment env,
            [Inject] Lazy<IDtmUiMessaging> dtmUiMessaging)
            : base(env)
        {
            _DtmUiMessaging = dtmUiMessaging;
        }


        /// <summary>
        /// Gets the DTM UI messaging vendor API.
        /// </summary>
        /// <value>
        /// The DTM UI messaging vendor API.
        /// </value>
        public IDtmUiMessaging DtmUiMessaging
        {
            get
            {
                return _DtmUiMessaging.Value;
            }
        }


        /// <summary>
        /// Shows the message box.
        /// </summary>
        /// <param name="messageBoxText">
        /// The message box text.
        /// </param>
        /// <param name="caption">
        /// The caption.
        /// </param>
        /// <param name="button">
        /// The button.
        /// </param>
        /// <param name="icon">
        /// The icon.
        /// </param>
        /// <param name="defaultResult">
        /// The default result.
        /// </param>
        /// <returns>
        /// The message box result.
        /// </returns>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            var request = new ShowMessageBoxRequestMessage()
            {
                MessageBoxText = messageBoxText,
                Caption = caption,
                Button = button,
                Icon = icon,
                DefaultResult = defaultResult
            };

            // The request is serialized to bytes and sent in a synchronous call that returns the
            // response container.
            var container = Env.GuiConnector.ShowMessageBox(request.ToBytes());
            var responseMessage = container.ToResponseMessage<ShowMessageBoxResponseMessage>();
            // A missing response message or a missing result both give null here, and the next
            // line maps that null to MessageBoxResult.None.
            var result = responseMessage?.Result;

            return result ?? MessageBoxResult.None;
        }


        /// <summary>
        /// Runs as the work of the manual operation started by BeginOpenDtmUi and returns as soon
        /// as the send has begun. The context is completed or failed later, inside the send
        /// callback.
        /// </summary>
        public void OpenUiFunctionAsync(ManualDtmOperation context, UiFunction function)
        {
            var requestMessages = new FdtList<DtmRequestMessage>(new OpenUiFunctionRequestMessage()
            {
                Function = function
            });

            DtmUiMessaging.BeginSendMessages(requestMessages, null, handle =>
            {
                try
                {
                    // Only the first response is read. An empty response list makes First throw,
                    // and that exception, like any thrown by EndSendMessages, is caught below and
                    // set on the context.
                    var openDtmUiResult = DtmUiMessaging.EndSendMessages(handle).First();
                    // A response of any other type throws InvalidCastException, which ends up in
                    // the same catch.
                    var responseMessage = (OpenUiFunctionResponseMessage)openDtmUiResult;

                    if (responseMessage.Result)
                    {
                        context.SetCompletedWithStateWorkaround();
                    }
                    else
                    {
                        // A false result fails the operation with no inner exception, and the
                        // message reads "The IFrameUi.BeginOpenDtmUi(id=...) failed." with the
                        // function identifier after id=.
                        context.SetException(new FdtOperationFailedException(string.Format("The {0}.{1}(id={2}) failed.", typeof(IFrameUi).Name, nameof(IFrameUi.BeginOpenDtmUi), function.FunctionId)));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while ending the send or reading the response is wrapped as the
                    // inner exception, and the outer exception carries the same message text.
                    context.SetException(new FdtOperationFailedException(string.Format("The {0}.{1}(id={2}) failed.", typeof(IFrameUi).Name, nameof(IFrameUi.BeginOpenDtmUi), function.FunctionId), ex));
                }
            }, null);
        }


        /// <summary>
        /// These explicit overloads fill in the missing arguments with an empty caption,
        /// MessageBoxButton.OK, MessageBoxImage.None and MessageBoxResult.None, then call the
        /// public method.
        /// </summary>
        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText)
        {
            return this.ShowMessageBox(messageBoxText, string.Empty, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
        }


        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption)
        {
            return this.ShowMessageBox(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.None);
        }


        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button)
        {
            return this.ShowMessageBox(messageBoxText, caption, button, MessageBoxImage.None, MessageBoxResult.None);
        }


        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return this.ShowMessageBox(messageBoxText, caption, button, icon, MessageBoxResult.None);
        }


        MessageBoxResult IFrameUi.ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return this.ShowMessageBox(messageBoxText, caption, button, icon, defaultResult);
        }


        IProgressUi IFrameUi.ShowProgress(string message, CancelEventHandler cancelCallback)
        {
            throw new NotSupportedException();
        }


        IAsyncResult IFrameUi.BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState)
        {
            // The operation name uses the same text as the failure messages in
            // OpenUiFunctionAsync. The lambda hands the context that StartManual creates on to
            // OpenUiFunctionAsync.
            return StartManual(
                string.Format("{0}.{1}(id={2})", typeof(IFrameUi).Name, nameof(IFrameUi.BeginOpenDtmUi), function.FunctionId),
                ExG.Gui.Exec,
                context => OpenUiFunctionAsync(context, function),
                callback,
                asyncState);
        }


        void IFrameUi.EndOpenDtmUi(IAsyncResult asyncResult)
        {
            // Takes the IAsyncResult returned by BeginOpenDtmUi and ends that operation through
            // DtmOperation.End.
            DtmOperation.End(asyncResult);
        }


        /// <summary>
        /// Closing a DTM UI and opening one modally are not offered, so these members throw
        /// NotSupportedException.
        /// </summary>
        IAsyncResult IFrameUi.BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }


        void IFrameUi.EndCloseDtmUi(IAsyncResult asyncResult)
        {
            throw new NotSupportedException();
        }


        IAsyncResult IFrameUi.BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }


        FunctionResult IFrameUi.EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            throw new NotSupportedException();
        }
    }
}
