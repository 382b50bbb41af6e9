using Jigfdt.Fdt100;

namespace ZenbeFen.InterpreterDtm.FdtProxy
{
    /// <summary>
    /// Proxy for FDT communication events interface.
    /// This proxy can be shared with several DTM's,
    /// therfore we are beeing able to change the target at the runtime.
    /// This proxy is important because a communication channel dtm
    /// could be share with diferents other dtms. When we need it, we just
    /// need to change the target pointer in this proxy, without needing to
    /// release the communication interface.
    /// </summary>
    internal class FdtCommunicationEventsProxy : Jigfdt.Fdt100.IFdtCommunicationEvents
    {
        #region Public Properties

        /// <summary>
        /// Proxy target for fdt communication events
        /// </summary>
        public IFdtCommunicationEvents FdtCommunicationEvents { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a new instance of FdtCommunicationEventsProxy
        /// </summary>
        public FdtCommunicationEventsProxy()
        {
            // Stays null until FdtCommunicationProxy.ConnectRequest sets it. Callbacks that arrive
            // while no target is set are ignored by the forwards below.
            FdtCommunicationEvents = null;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Release all references of this object
        /// </summary>
        public void Release()
        {
            // The channel keeps its reference to this proxy object. Only the target is dropped, so
            // later callbacks no longer reach the released DTM.
            FdtCommunicationEvents = null;
        }

        #endregion

        #region IFdtCommunicationEvents implementation

        /// <summary>
        /// Event Handler to inform hosting application about
        /// cancelling the actual operation
        /// </summary>
        /// <param name="communicationReference">reference of actual dialog session that will be canceled</param>
        void Jigfdt.Fdt100.IFdtCommunicationEvents.OnAbort(string communicationReference) {
            // Every callback goes to whichever target is set when it arrives, not to the one set
            // when the request was made.
            FdtCommunicationEvents?.OnAbort(communicationReference);
        }

        /// <summary>
        /// Asynchronous answer on ConnectRequest
        /// </summary>
        /// <param name="invokeId">Unique Call identifier for named sequence of calls.</param>
        /// <param name="response">Reference for a dtm defined string with containes the reply of the
        /// slave to an upload request.</param>
        void Jigfdt.Fdt100.IFdtCommunicationEvents.OnConnectResponse(string invokeId, string response)
        {
            // If the target was swapped between a request and its answer, the new target receives
            // the response for the old invokeId.
            FdtCommunicationEvents?.OnConnectResponse(invokeId, response);
        }

        /// <summary>
        /// Asynchronous answer on DisconnectRequest
        /// </summary>
        /// <param name="invokeId">Unique Call identifier for named sequence of calls.</param>
        /// <param name="response">Reference for a dtm defined string with containes the reply of the
        /// slave to an upload request.</param>
        void Jigfdt.Fdt100.IFdtCommunicationEvents.OnDisconnectResponse(string invokeId, string response)
        {
            FdtCommunicationEvents?.OnDisconnectResponse(invokeId, response);
        }

        /// <summary>
        /// Asynchronous answer on TransactionRequest
        /// </summary>
        /// <param name="invokeId">Unique Call identifier for named sequence of calls.</param>
        /// <param name="response">Reference for a dtm defined string with containes the reply of the
        /// slave to an upload request.</param>
        void Jigfdt.Fdt100.IFdtCommunicationEvents.OnTransactionResponse(string invokeId, string response)
        {
            FdtCommunicationEvents?.OnTransactionResponse(invokeId, response);
        }

        #endregion
    }
}
