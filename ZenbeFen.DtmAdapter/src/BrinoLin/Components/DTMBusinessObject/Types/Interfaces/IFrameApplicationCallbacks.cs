namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces
{
    using System;

    using System.Runtime.InteropServices;

    using ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology;
    using DtmAccessService = ZenbeFen.DtmAdapter.BrinoLin.Services.Extension.Fdt.Application.Topology.DtmAccessService;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading;
    using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.ExecutionEngine.Types;
    
    using ZenbeFen.DtmAdapter.BrinoLin.Common;
    using ZenbeFen.DtmAdapter.BrinoLin.Diagnostics;

    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;

    /// <summary>
    /// Defines the <see cref="IFrameApplicationCallbacks" />
    /// </summary>
    [ComVisible(false)]
    interface IFrameApplicationCallbacks
    {
        Boolean SaveRequestRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference);

        /// <summary>
        /// This method defines the <see cref="LockDataSetRequest"/>
        /// </summary>
        /// <param name="nestedHandleObject">The <see cref="NestedHandleObject"/></param>
        /// <param name="dtmReference">The <see cref="DtmReference"/></param>
        /// <returns>The <see cref="Boolean"/></returns>
        Boolean LockDataSetRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference);

        /// <summary>
        /// This method defines the <see cref="UnlockDataSetRequest"/>
        /// </summary>
        /// <param name="nestedHandleObject">The <see cref="NestedHandleObject"/></param>
        /// <param name="dtmReference">The <see cref="DtmReference"/></param>
        /// <returns>The <see cref="Boolean"/></returns>
        Boolean UnlockDataSetRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference);

        /// <summary>
        /// The GetXmlSchemaPath, this simulates a  GetXmlSchemaPath: object GetXmlSchemaPath
        /// </summary>
        /// <param name="nestedHandleObject">The Callback Handlenr</param>
        /// <returns>The xml schema path with namespace</returns>
        String GetXmlSchemaPathRequest(
            NestedHandleObject nestedHandleObject);

        /// <summary>
        /// Returns the text of the user's answer to the message.
        /// </summary>
        String UserDialogRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            String userMessage);

        void DeleteChildRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            DtmChannel dtmChannel);

        void MoveChildRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            DtmChannel destinationDtmChannel);

        void CreateChildRequest(
            NestedHandleObject nestedHandleObject,
            DtmType dtmType,
            DtmChannel dtmChannel);

        void GetParentNodesRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference);

        void GetDtmForSystemTagRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference);

        void GetChildNodesRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            DtmChannel dtmChannel);

        void GetDtmInfoListRequest(
            NestedHandleObject nestedHandleObject);

        void ReleaseDtmForSystemTagRequest(
            NestedHandleObject nestedHandleObject,
            DtmAccessService.DtmInstance dtmInstance);

        void OnApplicationClosedRequest(
            NestedHandleObject nestedHandleObject,
            String invokeId, 
            Object control);

        void OnParameterChangedRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            String parameter);

        /// <summary>
        /// This simulates asynchronous the void OnScanResponse(string invokeId, string response) method of the IFdtContainer2 interface
        /// of the FDT 1.2 standard
        /// </summary>
        /// <param name="nestedHandleObject">The nested handle object.</param>
        /// <param name="invokeId">The invoke id.</param>
        /// <param name="response">The response data, string marshaling should be used.</param>
        void OnScanResponseRequest(
            NestedHandleObject nestedHandleObject,
            String invokeId,
            String response);

        /// <summary>
        /// DTM calls the DTM1.2 Version in FDT for each instance of a DTM to notify change in its online state. Adapter calls the DTM2.0 Version for all DTMs in one shot
        /// </summary>
        /// <param name="nestedHandleObject">The nested handle object.</param>
        /// <param name="dtmReference">The DTM reference.</param>
        /// <param name="onlineState">State of the online.</param>
        void OnOnlineStateChangedRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            Boolean onlineState);

        // OnChannelFunctionChanged

        void OnChannelFunctionChangedRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            DtmChannel dtmChannel);

        void OnFunctionChangedRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference);

        void OnPrintRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            String functionCall);

        /// <summary>
        /// Percent is an Int16; show tells whether the progress display is shown or hidden.
        /// </summary>
        void OnProgressRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            String title, 
            Int16 percent, 
            Boolean show);

        void OnNavigationRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference);

        void OnErrorMessageRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            String errorMessage);

        void OnInvokedFunctionFinishedRequest(
            NestedHandleObject nestedHandleObject,
            String invokeId,
            Boolean success);

        /// <summary>
        /// The persistent data is handed over as raw bytes for the host to store.
        /// </summary>
        void OnPreparedToReleaseRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            Byte[] persistentData);

        /// <summary>
        /// Like the download callback, it takes the sender so the finished state goes back through
        /// the right connector.
        /// </summary>
        void OnUploadFinishedRequest(
            ISignalConnector sender,
            NestedHandleObject nestedHandleObject,
            String invokeId,
            Boolean success);

        void OnPreparedToReleaseCommunicationRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference);

        void OnDownloadFinishedRequest(
            ISignalConnector sender,
            NestedHandleObject nestedHandleObject,
            String invokeId,
            Boolean success);

        Boolean OpenActiveXControlRequest(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            String functionCall);

        Boolean CloseActiveXControlRequest(
            NestedHandleObject nestedHandleObject,
            String invokeId);

        void OnAuditTrailEvent(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference,
            String logEntry);

        /// <summary>
        /// Ends a transaction that OnStartTransaction opened; call the two in pairs for the same
        /// DTM reference.
        /// </summary>
        Boolean OnEndTransaction(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference);

        Boolean OnStartTransaction(
            NestedHandleObject nestedHandleObject,
            DtmReference dtmReference);
    }
}
