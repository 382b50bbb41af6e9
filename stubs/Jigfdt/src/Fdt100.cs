// Stands in for: the FDT 1.2 COM interop interfaces (Jigfdt.Fdt100), the interfaces a DTM implements and the ones a
// frame application implements for it. All data cross them as FDT 1.2 XML documents in strings.
using System.Collections;

namespace Jigfdt
{
    /// <summary>Marker so that the root namespace resolves for the parts that import it.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Jigfdt.fdt100
{
    /// <summary>Marker for the lower-case alias some parts import.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Jigfdt.Fdt100
{
    // ---- DTM side ----

    public interface IDtm
    {
        /// <summary>
        /// Declares the FDT 1.2 COM interfaces as plain .NET interfaces without bodies, so nothing
        /// here runs or checks anything. The first group, from IDtm to IFdtCommunicationEvents, and
        /// the channel interfaces are the DTM side. IFdtContainer, IDtmEvents,
        /// IDtmAuditTrailEvents, IFdtActiveX, IFdtDialog and IFdtTopology are the frame side. A DTM
        /// is handed an IFdtCommunication through SetCommunication and passes its own
        /// IFdtCommunicationEvents to ConnectRequest. Data cross these interfaces as XML documents
        /// in strings. Requests mostly return a bool and take an invokeId, which callbacks such as
        /// OnUploadFinished and OnTransactionResponse also take.
        /// </summary>
        bool Environment(string systemTag, IFdtContainer container);
        bool InitNew(string deviceType);
        bool Config(string userInfo);
        bool SetCommunication(IFdtCommunication communication);
        bool PrepareToRelease();
        bool PrepareToReleaseCommunication();
        bool ReleaseCommunication();
        bool PrepareToDelete();
        bool SetLanguage(int languageId);
        string GetFunctions(string operationState);
        bool InvokeFunctionRequest(string invokeId, string functionCall);
        bool PrivateDialogEnabled(bool enabled);
    }

    public interface IDtm2
    {
        bool Environment2(string systemTag, IFdtContainer container, string frameInfo);
        bool SetSystemGuiLabel(string systemGuiLabel);
    }

    public interface IDtmInformation
    {
        string GetInformation();
    }

    public interface IDtmInformation2
    {
        string GetDeviceIdentificationInformation(string request, string protocolId);
    }

    public interface IDtmParameter
    {
        string GetParameters(string parameterPath);
        bool SetParameters(string parameterPath, string FdtXmlDocument);
    }

    public interface IDtmOnlineParameter
    {
        bool CancelAction(string invokeId);
        bool DownloadRequest(string invokeId, string parameterPath);
        bool UploadRequest(string invokeId, string parameterPath);
    }

    public interface IDtmDocumentation
    {
        string GetDocumentation(string functionCall);
    }

    public interface IDtmActiveXInformation
    {
        string GetActiveXGuid(string functionCall);
        string GetActiveXProgId(string functionCall);
    }

    public interface IDtmChannel
    {
        IFdtChannelCollection GetChannels();
    }

    public interface IDtmApplication
    {
        bool StartApplication(string invokeId, string functionCall, string windowTitle);
        bool ExitApplication(string invokeId);
    }

    public interface IDtmActiveXControl
    {
        bool Init(string invokeId, string functionCall, IDtm dtm);
        bool PrepareToRelease();
    }

    public interface IFdtEvents
    {
        void OnChildParameterChanged(string systemTag);
        void OnParameterChanged(string systemTag, string parameter);
        void OnLockDataSet(string systemTag, string userName);
        bool OnUnlockDataSet(string systemTag, string userName);
    }

    public interface IFdtCommunicationEvents
    {
        void OnAbort(string communicationReference);
        void OnConnectResponse(string invokeId, string response);
        void OnDisconnectResponse(string invokeId, string response);
        void OnTransactionResponse(string invokeId, string response);
    }

    // ---- channels ----

    public interface IFdtChannel
    {
        string GetChannelParameters(string parameterPath, string protocolId);
        bool SetChannelParameters(string parameterPath, string protocolId, string XmlDocument);
        string GetChannelPath();
    }

    /// <summary>A COM collection of channels: 1-based index or channel id as key; enumerates DictionaryEntry.</summary>
    public interface IFdtChannelCollection
    {
        int Count { get; }
        IFdtChannel get_Item(ref object key);
        IEnumerator GetEnumerator();
    }

    public interface IFdtChannelActiveXInformation
    {
        string GetChannelFunctions(string operationState);
        string GetChannelActiveXGuid(string functionCall);
        string GetChannelActiveXProgId(string functionCall);
    }

    public interface IFdtChannelSubTopology
    {
        void OnAddChild(string childsystemTag);
        void OnRemoveChild(string childsystemTag);
        bool ScanRequest(string invokeId);
        bool ValidateAddChild(string childsystemTag);
        bool ValidateRemoveChild(string childsystemTag);
    }

    public interface IFdtChannelScan
    {
        bool ScanRequest(string invokeId, string request);
        bool CancelAction(string invokeId);
    }

    public interface IFdtFunctionBlockData
    {
        bool SelectFBInstance(string systemTag);
        string GetFBInstanceData(string systemTag);
    }

    public interface IFdtCommunication
    {
        bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame);
        bool DisconnectRequest(string invokeId, string fieldbusFrame);
        bool TransactionRequest(string invokeId, string fieldbusFrame);
        void Abort(string fieldbusFrame);
        string GetSupportedProtocols();
        bool SequenceBegin(string fieldbusFrame);
        bool SequenceStart(string fieldbusFrame);
        bool SequenceEnd(string fieldbusFrame);
    }

    // ---- frame side ----

    public interface IFdtContainer
    {
        bool SaveRequest(string systemTag);
        bool LockDataSet(string systemTag);
        bool UnlockDataSet(string systemTag);
        string GetXmlSchemaPath();
    }

    public interface IDtmEvents
    {
        void OnParameterChanged(string systemTag, string parameter);
        void OnErrorMessage(string systemTag, string errorMessage);
        void OnProgress(string systemTag, string title, short percent, bool show);
        void OnUploadFinished(string invokeId, bool success);
        void OnDownloadFinished(string invokeId, bool success);
        void OnApplicationClosed(string invokeId);
        void OnFunctionChanged(string systemTag);
        void OnChannelFunctionChanged(string systemTag, string channelPath);
        void OnPrint(string systemTag, string functionCall);
        void OnNavigation(string systemTag);
        void OnOnlineStateChanged(string systemTag, bool onlineState);
        void OnPreparedToRelease(string systemTag);
        void OnPreparedToReleaseCommunication(string systemTag);
        void OnInvokedFunctionFinished(string invokeId, bool success);
        void OnScanResponse(string invokeId, string response);
    }

    public interface IDtmAuditTrailEvents
    {
        bool OnStartTransaction(string systemTag);
        void OnAuditTrailEvent(string systemTag, string logEntry);
        bool OnEndTransaction(string systemTag);
    }

    public interface IFdtActiveX
    {
        bool OpenActiveXControlRequest(string systemTag, string functionCall);
        bool CloseActiveXControlRequest(string invokeId);
    }

    public interface IFdtDialog
    {
        string UserDialog(string systemTag, string userMessage);
    }

    public interface IFdtTopology
    {
        string GetParentNodes(string systemTag);
        string GetChildNodes(string systemTag, string channelPath);
        string CreateChild(string deviceType, string channelPath);
        bool DeleteChild(string systemTag, string channelPath);
        IDtm GetDtmForSystemTag(string systemTag);
        string GetDtmInfoList();
        bool MoveChild(string systemTag, string destinationchannelPath);
        bool ReleaseDtmForSystemTag(string systemTag);
    }
}
