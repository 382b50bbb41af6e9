// Stands in for: FDT 2 .NET standard, Fdt.Communication(.Hart/.Profibus/.Profinet): connect, transaction and abort data objects.
// Plain declarations: only the types and members the DTM parts use.
namespace Fdt.Communication
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.Reporting;
    using Fdt.Dtm.Ui;
    using Fdt.Frame;
    using Fdt.Frame.Ui;
    using Fdt.Frame.Storage;
    using Fdt.Frame.AuditTrail;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.CommonComponent.Contract.Topology;

    public delegate void AbortCallback(AbortMessage abortMessage);

    [DataContract]
    public class AbortMessage : FdtDatatype<AbortMessage>
    {
        [DataMember] public Guid CommunicationReference { get; set; }
        [DataMember] public FdtList<AbortDetails> Details { get; set; }
    }

    [DataContract]
    public partial class ConnectRequest : FdtDatatype<ConnectRequest>
    {
        [DataMember] public Guid ProtocolId { get; set; }
    }

    [DataContract]
    public class ConnectResponse : FdtDatatype<ConnectResponse>
    {
        [DataMember] public Guid CommunicationReference { get; set; }
    }

    [DataContract]
    public class DisconnectRequest : FdtDatatype<DisconnectRequest>
    {
        [DataMember] public Guid CommunicationReference { get; set; }
    }

    [DataContract]
    public class DisconnectResponse : FdtDatatype<DisconnectResponse>
    {
        [DataMember] public Guid CommunicationReference { get; set; }
    }

    [DataContract]
    public class TransactionRequest : FdtDatatype<TransactionRequest>
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public Guid CommunicationReference { get; set; }
    }

    [DataContract]
    public class TransactionResponse : FdtDatatype<TransactionResponse>
    {
        [DataMember] public string Id { get; set; }
        [DataMember] public Guid CommunicationReference { get; set; }
        [DataMember] public CommunicationError ErrorInformation { get; set; }
    }

    [DataContract]
    public class CommunicationError : FdtDatatype<CommunicationError>
    {
        public CommunicationError() { }
        public CommunicationError(CommunicationErrors error, string errorCode, string errorDescriptor) { Error = error; ErrorCode = errorCode; ErrorDescriptor = errorDescriptor; }
        [DataMember] public CommunicationErrors Error { get; set; }
        [DataMember] public string ErrorCode { get; set; }
        [DataMember] public string ErrorDescriptor { get; set; }
        [DataMember] public CommunicationError InnerError { get; set; }
    }

    /// <summary>Communication through a parent channel: connect, transactions, disconnect.</summary>
    public interface ICommunication
    {
        IAsyncResult BeginConnect(ConnectRequest request, AbortCallback abortCallback, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelConnect(IAsyncResult asyncResult);
        ConnectResponse EndConnect(IAsyncResult asyncResult);
        IAsyncResult BeginCommunicationRequest(FdtList<TransactionRequest> request, Guid communicationReference, ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, object asyncState);
        void CancelCommunicationRequest(IAsyncResult asyncResult);
        FdtList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult);
        IAsyncResult BeginDisconnect(DisconnectRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState);
        DisconnectResponse EndDisconnect(IAsyncResult asyncResult);
        void SetDeviceTypeCheckResult(DeviceTypeCheckResult deviceTypeCheckResult);
    }

    /// <summary>The communication channel of the parent (communication or gateway) DTM.</summary>
    public interface ICommunicationChannel
    {
        ICommunication Communication { get; }
        ISubscription Subscription { get; }
        IScanning Scanning { get; }
        FdtList<BusCategory> SupportedProtocols { get; }
        bool UseSequentialCommunication { get; set; }
    }

    /// <summary>
    /// The outcome of the device type check. The protocol providers name their outcomes by match (Match, Yes, Ok;
    /// NoMatch, No): these are the same values as Continue and Abort, and a match with minor differences is a
    /// continue with mismatch.
    /// </summary>
    public enum DeviceTypeCheckResult
    {
        Continue,
        ContinueWithDeviceTypeMismatch,
        Abort,
        Match = Continue,
        NoMatch = Abort,
        Yes = Continue,
        YesMinorDifferences = ContinueWithDeviceTypeMismatch,
        No = Abort,
        Ok = Continue,
    }

    public interface ISubscription
    {
    }

    public interface IScanning
    {
    }

    public enum CommunicationErrors
    {
        NoError,
        NotSupported,
        Rejected,
        Incomplete,
        Canceled,
        Failed,
        BadFrameFormat,
        NoDevice,
        DeviceBusy,
        AccessLocked,
        ReservedByDevice,
        Aborted,
        InvalidCommunicationReference,
        Timeout,
    }
}



