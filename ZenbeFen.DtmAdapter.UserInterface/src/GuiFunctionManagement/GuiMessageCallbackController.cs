namespace ZenbeFen.DtmAdapter.UserInterface.GuiFunctionManagement
{
    using System;
    using System.Runtime.InteropServices;
    using ZenbeFen.DtmAdapter.Extensions;
    using ZenbeFen.Infrastructure;
    using ZenbeFen.InterpreterDtm.UserInterface.Interop;
    using Fdt.Dtm;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;


    /// <summary>
    /// Represents the controller for the GUI message callbacks.
    /// </summary>
    [ComVisible(true)]
    internal sealed class GuiMessageCallbackController : ManualMarshalByRefObject, IGuiMessageCallback
    {
        /// <summary>
        /// One callback instance serves one message operation; after Dispose the field is null and
        /// later callbacks throw NullReferenceException.
        /// </summary>
        private ManualDtmOperation<Fdt.FdtList<DtmResponseMessage>> _MessageOperation;


        /// <summary>
        /// Initializes a new instance of the <see cref="GuiMessageCallbackController"/> type.
        /// </summary>
        /// <param name="messageOperation">
        /// The operation.
        /// </param>
        public GuiMessageCallbackController(ManualDtmOperation<Fdt.FdtList<DtmResponseMessage>> messageOperation)
        {
            _MessageOperation = messageOperation;
        }


        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Dispose()
        {
            _MessageOperation = null;

            base.Dispose();
        }


        /// <summary>
        /// Receives a response for a GUI message.
        /// </summary>
        /// <param name="serializedResponses">
        /// The serialized responses.
        /// </param>
        public void ReceiveResponse(byte[] serializedResponses)
        {
            var responseMessages = serializedResponses.ToResponseMessageList();

            // If the operation is already completed this call may throw, and unlike
            // RequestCancelled it is not caught.
            _MessageOperation.SetResult(responseMessages);
        }


        /// <summary>
        /// Informs the GUI adapter that a request was cancelled.
        /// </summary>
        /// <param name="reason">
        /// The reason.
        /// </param>
        public void RequestCancelled(string reason)
        {
            // Cancellation can race with a response or failure that has already completed the
            // operation, so errors here are ignored.
            try
            {
                _MessageOperation.SetCancelled(reason);
            }
            catch (Exception)
            {
                // The operation might have been completed.
            }
        }


        /// <summary>
        /// Informs the GUI adapter that a request has failed.
        /// </summary>
        /// <param name="serializedException">
        /// The serialized exception.
        /// </param>
        /// <param name="exceptionTypes">
        /// The exception types.
        /// </param>
        public void RequestFailed(byte[] serializedException, string exceptionTypes)
        {
            // The exception is rebuilt from bytes together with its type names before it is set on
            // the operation.
            var exception = serializedException.ToException(exceptionTypes);

            _MessageOperation.SetException(exception);
        }
    }
}
