/*
 * Outgoing FDT calls, mostly returning a bool.
 */
namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement
{
    using Jigfdt.Fdt100;

    internal interface IOutgoingCallManager
    {
        /// <summary>
        /// Opens a connection, passing the callback, invoke id, protocol id and fieldbus frame.
        /// Disconnect and Transaction use an invoke id and a frame.
        /// </summary>
        bool ConnectRequest(
            IFdtCommunicationEvents callBack, 
            string invokeId, 
            string protocolId,
            string fieldbusFrame);

        bool DisconnectRequest(
            string invokeId,
            string fieldbusFrame);

        bool TransactionRequest(
            string invokeId,
            string fieldbusFrame);

        bool SaveRequest();

        bool LockDataSet();

        bool UnlockDataSet();

        bool OpenActiveXControlRequest(string functionCall);

        bool CloseActiveXControlRequest(string invokeId);

        /// <summary>
        /// Shows userMessage to the user and returns the answer as a string.
        /// </summary>
        string UserDialog(string userMessage);

        /// <summary>
        /// Returns the supported protocols as a single string.
        /// </summary>
        string GetSupportedProtocols();
    }
}
