using Jigfdt.Fdt100;

namespace ZenbeFen.InterpreterDtm.FdtProxy
{
    /// <summary>
    /// Proxy for FDT communication interface.
    /// This proxy can be shared with several DTM's, therefor
    /// is possible to change the target at the runtime. This proxy
    /// is important because a communication channel dtm could be
    /// share with diferents other dtms. When we need it, we just need
    /// to change the target pointer in this proxy, without needing to 
    /// release the communication interface.
    /// </summary>
    internal class FdtCommunicationProxy : Jigfdt.Fdt100.IFdtCommunication
    {
        #region Private Fields

        /// <summary>
        /// Target for fdt communication events field
        /// </summary>
        private FdtCommunicationEventsProxy _FdtCommunicationEventsProxy;

        #endregion

        #region Public Properties

        /// <summary>
        /// Proxy target for interface fdt communication
        /// </summary>
        public IFdtCommunication FdtCommunication { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initialize a new instance of FdtCommunicationProxy
        /// </summary>
        public FdtCommunicationProxy()
        {
            // Must be set before any IFdtCommunication method is called. None of the forwards here
            // check it for null.
            FdtCommunication = null;
            // Created once and handed to the real channel on every ConnectRequest, so the channel
            // always holds this same callback object. ConnectRequest swaps its target to the
            // caller's callBack before forwarding, so a response raised during the call itself
            // already reaches the new callBack. The swap also redirects later responses for
            // earlier connections.
            _FdtCommunicationEventsProxy = new FdtCommunicationEventsProxy();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Release all references of this object
        /// </summary>
        public void Release()
        {
            // The events target is cleared first, so callbacks that the channel still sends
            // through the kept proxy object stop reaching the released DTM.
            _FdtCommunicationEventsProxy.Release();
            // After Release no IFdtCommunication method may be called. ConnectRequest would fail
            // on this null field before it reaches the channel.
            _FdtCommunicationEventsProxy = null;

            FdtCommunication = null;
        }

        #endregion

        #region IFdtCommunicationApi implementation

        /// <summary>
        /// Request cancelling the actual or stucked operation of a master comm channel.
        /// </summary>
        /// <param name="fieldbusFrame">Reference to a busspecific structure including the
        /// relevant data of the active sessions that will be 
        /// canceled, NIL in case of all sessions. The string fieldbusframe is specified in the protocol specific part.</param>
        void Jigfdt.Fdt100.IFdtCommunication.Abort(string fieldbusFrame)
        {
            // The frame is passed through unchanged, including null, which the interface documents
            // as meaning all sessions.
            FdtCommunication.Abort(fieldbusFrame);
        }

        /// <summary>
        ///  Set up a channel.
        /// </summary>
        /// <param name="callBack">Address of communication callback.</param>
        /// <param name="invokeId">Unique Call identifier for named configure.</param>
        /// <param name="protocolId">Reference for a set on constants describing all supported busses
        /// and protocol channels that are required in the actual connection 
        /// parameter line for the desired slave and addressing mode.</param>
        /// <param name="fieldbusFrame">Reference to the parameters who define the actual bus picture
        /// in a specific manner for the requested slave to be downloaded.
        /// The string protocolid is specified in the protocol specific part.</param>
        /// <returns>The return value is false or true indicating release of the device.</returns>
        bool Jigfdt.Fdt100.IFdtCommunication.ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
        {
            // Update the fdt communication events proxy target pointer with the
            // current callBack fdt communication events which will response to topology
            _FdtCommunicationEventsProxy.FdtCommunicationEvents = callBack;

            // Connect request using the proxy
            return FdtCommunication.ConnectRequest(_FdtCommunicationEventsProxy, invokeId, protocolId, fieldbusFrame);
        }

        /// <summary>
        /// Close a channel.
        /// </summary>
        /// <param name="invokeId">Unique Call identifier for named sequence of calls.</param>
        /// <param name="fieldbusFrame">Reference to the parameters who define the actual bus picture
        /// in a specific manner for the requested slave to be downloaded.
        /// The string fieldbusframe is specified in the protocol specific part.</param>
        /// <returns>The return value is false or true indicating release of the device.</returns>
        bool Jigfdt.Fdt100.IFdtCommunication.DisconnectRequest(string invokeId, string fieldbusFrame)
        {
            // The events target is left as it is, so the reply to this request arrives through the
            // callBack given by the most recent ConnectRequest.
            return FdtCommunication.DisconnectRequest(invokeId, fieldbusFrame);
        }

        /// <summary>
        /// Request the supported protocols of a device.
        /// </summary>
        /// <returns>A reference for a string concnetaining the name of all supported protocols of the dtm.</returns>
        string Jigfdt.Fdt100.IFdtCommunication.GetSupportedProtocols() {
            // A pure pass-through. The channel's string is returned as is.
            return FdtCommunication.GetSupportedProtocols();
        }

        /// <summary>
        ///  Initiate a bus transaction.
        /// </summary>
        /// <param name="invokeId">Unique Call identifier for named sequence of calls.</param>
        /// <param name="fieldbusFrame">Reference to the parameters who define the actual bus picture
        /// in a specific manner for the requested slave to be downloaded.
        /// The string fieldbusFrame is specified in the protocol specific part.</param>
        /// <returns>The return value is false or true indicating release of the device.</returns>
        bool Jigfdt.Fdt100.IFdtCommunication.TransactionRequest(string invokeId, string fieldbusFrame)
        {
            // The answer comes later through OnTransactionResponse on the current events target,
            // matched by invokeId.
            return FdtCommunication.TransactionRequest(invokeId, fieldbusFrame);
        }

        /// <summary>
        /// Initiate scanning a subtree of a device.
        /// </summary>
        /// <param name="fieldbusFrame">Reference to the parameters who define the actual bus picture in a specific manner
        /// for the slave to be scanned. The string fieldbusFrame is specified in the protocol specific part.</param>
        /// <returns>The return value is false or true indicating release of the device.</returns>
        bool Jigfdt.Fdt100.IFdtCommunication.SequenceBegin(string fieldbusFrame)
        {
            // SequenceBegin, SequenceStart and SequenceEnd are forwarded independently. This proxy
            // keeps no sequence state and enforces no call order.
            return FdtCommunication.SequenceBegin(fieldbusFrame);
        }

        /// <summary>
        /// Starts the scan sequence.
        /// </summary>
        /// <param name="fieldbusFrame">Reference to the parameters who define the actual bus picture in a specific manner
        /// for the slave to be scanned. The string fieldbusFrame is specified in the protocol specific part.</param>
        /// <returns>The return value is false or true indicating release of the device.</returns>
        bool Jigfdt.Fdt100.IFdtCommunication.SequenceStart(string fieldbusFrame)
        {
            return FdtCommunication.SequenceStart(fieldbusFrame);
        }

        /// <summary>
        /// End the scan sequence.
        /// </summary>
        /// <param name="fieldbusFrame">Reference to the parameters who define the actual bus picture in a specific manner
        /// for the slave to be scanned. The string fieldbusFrame is specified in the protocol specific part.</param>
        /// <returns>The return value is false or true indicating release of the device.</returns>
        bool Jigfdt.Fdt100.IFdtCommunication.SequenceEnd(string fieldbusFrame)
        {
            return FdtCommunication.SequenceEnd(fieldbusFrame);
        }

        #endregion
    }
}
