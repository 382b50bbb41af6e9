/*
 * Declares the communication operations a callback target must offer: abort, connect, disconnect
 * and transaction requests, plus a query for supported protocols, each addressed through a
 * NestedHandleObject. Connect, disconnect and transaction pass an invoke id and a fieldbus frame
 * and return a Boolean, while abort returns nothing; the interface is hidden from COM.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces
{
    using System;
    using System.Runtime.InteropServices;

    using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;
    using ZenbeFen.DtmAdapter.BrinoLin.Diagnostics;
    
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;

    [ComVisible(false)]
    interface ICommunicationCallbacks
    {
        void AbortRequest(
            NestedHandleObject nestedHandleObject,
            Boolean abortPrimaryConnection,
            String fieldbusFrame);

        /// <summary>
        /// Only connect also receives the ISignalConnector sender and a protocol id.
        /// </summary>
        bool ConnectRequestRequest(ISignalConnector sender,
            NestedHandleObject nestedHandleObject,
            String invokeId,
            String protocolId,
            String fieldbusFrame);

        Boolean DisconnectRequestRequest(
            NestedHandleObject nestedHandleObject,
            String invokeId,
            String fieldbusFrame);

        Boolean TransactionRequestRequest(
            NestedHandleObject nestedHandleObject,
            String invokeId,
            String fieldbusFrame);

        String GetSupportedProtocols(
            NestedHandleObject nestedHandleObject);
    }
}
