namespace ZenbeFen.DtmAdapter.UserInterface.GuiFunctionManagement
{
    using System.Runtime.InteropServices;
    using ZenbeFen.Infrastructure;
    using ZenbeFen.InterpreterDtm.UserInterface.Interop;


    /// <summary>
    /// Represents a proxy for the GUI message client.
    /// </summary>
    [ComVisible(true)]
    internal sealed class GuiMessageClientProxy : ManualMarshalByRefObject, IGuiMessageClient
    {
        /// <summary>
        /// Forwards every call to the wrapped client; after Dispose the field is null and any
        /// further call throws NullReferenceException.
        /// </summary>
        private IGuiMessageClient _Client;


        /// <summary>
        /// Initializes a new instance of the <see cref="GuiMessageClientProxy"/> type.
        /// </summary>
        /// <param name="client">
        /// The client.
        /// </param>
        public GuiMessageClientProxy(IGuiMessageClient client)
        {
            _Client = client;
        }


        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public override void Dispose()
        {
            _Client = null;

            base.Dispose();
        }


        /// <summary>
        /// Gets the invoke identifier.
        /// </summary>
        /// <value>
        /// The invoke identifier.
        /// </value>
        public string InvokeId
        {
            get
            {
                // Read through on every access, so it reflects the wrapped client's current value
                // rather than one taken at construction.
                return _Client.InvokeId;
            }
        }


        /// <summary>
        /// Gets the instance identifier.
        /// </summary>
        /// <value>
        /// The instance identifier.
        /// </value>
        public string InstanceId
        {
            get
            {
                return _Client.InstanceId;
            }
        }


        /// <summary>
        /// Receives a DTM specific event on the UI.
        /// </summary>
        /// <param name="serializedEvents">
        /// The serialized events.
        /// </param>
        public void ReceiveDtmSpecificEvent(byte[] serializedEvents)
        {
            // The event bytes are passed on unchanged; decoding them is left to the wrapped
            // client.
            _Client.ReceiveDtmSpecificEvent(serializedEvents);
        }


        /// <summary>
        /// Receives the transaction started event on the UI.
        /// </summary>
        public void ReceiveTransactionStartedEvent()
        {
            _Client.ReceiveTransactionStartedEvent();
        }


        /// <summary>
        /// Receives the transaction committed event on the UI.
        /// </summary>
        /// <param name="serializedDataSubsets">
        /// The serialized data subsets.
        /// </param>
        public void ReceiveTransactionCommittedEvent(byte[] serializedDataSubsets)
        {
            // The data subsets stay serialized here and are passed on as they arrived.
            _Client.ReceiveTransactionCommittedEvent(serializedDataSubsets);
        }


        /// <summary>
        /// Receive the transaction closed event on the UI.
        /// </summary>
        public void ReceiveTransactionClosedEvent()
        {
            _Client.ReceiveTransactionClosedEvent();
        }


        /// <summary>
        /// Receives the communication progress event on the UI.
        /// </summary>
        public void ReceiveCommunicationProgress()
        {
            _Client.ReceiveCommunicationProgress();
        }


        /// <summary>
        /// Updates the status bar.
        /// </summary>
        /// <param name="dtmConnectionState">
        /// The state.
        /// </param>
        /// <param name="uiFunctionDatasetState">
        /// State of the user interface function dataset.
        /// </param>
        /// <param name="statusFlag">
        /// The status flag.
        /// </param>
        public void UpdateStatusBar(int dtmConnectionState, int uiFunctionDatasetState, int statusFlag)
        {
            // The states are passed as plain integers and forwarded unchanged; mapping them back
            // to enums is left to the wrapped client.
            _Client.UpdateStatusBar(dtmConnectionState, uiFunctionDatasetState, statusFlag);
        }


        /// <summary>
        /// Updates the DTM system GUI label.
        /// </summary>
        /// <param name="dtmSystemGuiLabel">
        /// The DTM system GUI label.
        /// </param>
        public void UpdateDtmSystemGuiLabel(string dtmSystemGuiLabel)
        {
            // Forwarded unchanged, including null.
            _Client.UpdateDtmSystemGuiLabel(dtmSystemGuiLabel);
        }
    }
}
