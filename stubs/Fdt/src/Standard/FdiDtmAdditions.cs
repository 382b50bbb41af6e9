// Stands in for: FDT 2 .NET standard and FDT Common Components: members the FDT 2 DTM (part 011) reads or
// sets on types declared elsewhere in this stand-in (audit-trail notifications, device status, reports,
// icons, classification, data-access responses, connect requests, operation state and the diagnostic
// snapshot of the operation machinery). Plain data holders.
namespace Fdt
{
    using System;

    /// <summary>A datatype that failed its check.</summary>
    [Serializable]
    public class VerifyException : Exception
    {
        public VerifyException(string message) : base(message)
        {
        }
    }

    [Serializable]
    public class FdtInvalidArgumentException : ArgumentException
    {
        public FdtInvalidArgumentException(string message) : base(message)
        {
        }
    }
}

namespace Fdt.Frame.AuditTrail
{
    using System.Runtime.Serialization;

    public partial class FunctionStartNotification
    {
        public FunctionStartNotification(string functionName)
        {
            FunctionName = functionName;
        }

        [DataMember] public string FunctionName { get; set; }
    }

    public partial class FunctionEndNotification
    {
        public FunctionEndNotification(string functionName, FunctionExecutionResultState resultState)
        {
            FunctionName = functionName;
            ResultState = resultState;
        }

        [DataMember] public string FunctionName { get; set; }
        [DataMember] public FunctionExecutionResultState ResultState { get; set; }
        [DataMember] public string FailureInfo { get; set; }
    }

    public partial class GeneralNotification
    {
        public GeneralNotification(string message)
        {
            Message = message;
        }

        [DataMember] public string Message { get; set; }
    }
}

namespace Fdt.Dtm
{
    using System.Runtime.Serialization;

    public partial class DeviceStatus
    {
        [DataMember] public StatusFlag StatusFlag { get; set; }
    }

    public partial class DeviceClassification
    {
        public DeviceClassification(string classificationId)
        {
            ClassificationId = classificationId;
        }

        [DataMember] public string ClassificationId { get; set; }
    }

}

namespace Fdt.Dtm.Functions
{
    using System.Runtime.Serialization;

    public partial class FunctionInfo
    {
        [DataMember] public int DefaultFunctionId { get; set; }
    }
}

namespace Fdt.Dtm.Reporting
{
    using System.Runtime.Serialization;

    public partial class ReportInfo
    {
        [DataMember] public FdtList<ReportTypeInfo> ReportTypes { get; set; }
    }

    /// <summary>A report a DTM offers: its id (for BeginGenerateReport) and its name.</summary>
    [DataContract]
    public class ReportTypeInfo : FdtDatatype<ReportTypeInfo>
    {
        public ReportTypeInfo(int id, string name)
        {
            Id = id;
            Name = name;
        }

        [DataMember] public int Id { get; set; }
        [DataMember] public string Name { get; set; }
    }
}

namespace Fdt.Dtm.DataAccess
{
    using System;
    using System.Runtime.Serialization;

    public partial class ResponseInfo
    {
        public ResponseInfo(string dataId, DateTime timeStamp, QualityInfo qualityInfo)
        {
            DataId = dataId;
            TimeStamp = timeStamp;
            QualityInfo = qualityInfo;
        }

        [DataMember] public string DataId { get; set; }
        [DataMember] public DateTime TimeStamp { get; set; }
        [DataMember] public QualityInfo QualityInfo { get; set; }
        [DataMember] public DataValue DataValue { get; set; }
        [DataMember] public DataAccessErrorInfo ErrorInfo { get; set; }
    }

    [DataContract]
    public class QualityInfo : FdtDatatype<QualityInfo>
    {
        public QualityInfo(QualityIndicator qualityIndicator)
        {
            QualityIndicator = qualityIndicator;
        }

        [DataMember] public QualityIndicator QualityIndicator { get; set; }
        [DataMember] public LimitState LimitState { get; set; }
    }

    [DataContract]
    public class DataAccessErrorInfo : FdtDatatype<DataAccessErrorInfo>
    {
        public DataAccessErrorInfo(DataAccessError error)
        {
            Error = error;
        }

        [DataMember] public DataAccessError Error { get; set; }
        [DataMember] public string Descriptor { get; set; }
    }
}

namespace Fdt.Dtm.Network
{
    public static class AddressInfoVerification
    {
        /// <summary>Throws a VerifyException for an address info without protocol or device addresses.</summary>
        public static void Verify(this AddressInfo addressInfo)
        {
            if (addressInfo.ProtocolId == System.Guid.Empty)
            {
                throw new VerifyException("The address info names no protocol.");
            }
            if (addressInfo.DeviceAddresses == null)
            {
                throw new VerifyException("The address info holds no device addresses.");
            }
        }
    }
}

namespace Fdt.Communication
{
    using System;
    using System.Runtime.Serialization;

    public partial class ConnectRequest
    {
        [DataMember] public Guid DtmSystemTag { get; set; }
    }
}

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
    using System.Runtime.Serialization;

    public partial class FdtBitmapInfo
    {
        public FdtBitmapInfo(string id, PredefinedSemanticInfo semanticInfo)
        {
            Id = id;
            SemanticInfo = semanticInfo;
        }

        [DataMember] public string Id { get; set; }
        [DataMember] public PredefinedSemanticInfo SemanticInfo { get; set; }
    }

    public partial class FdtIconInfo
    {
        public FdtIconInfo(string id)
        {
            Id = id;
        }

        [DataMember] public string Id { get; set; }
        [DataMember] public PredefinedSemanticInfo SemanticInfo { get; set; }
    }
}

namespace Fdt.Dtm.CommonComponent.Contract
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;

    /// <summary>A snapshot of the operation machinery, given to the DTM when a deadlock is suspected.</summary>
    public partial class DtmDiagnosticInformation
    {
        [DataMember] public CommonComponentState CurrentState { get; set; } = new CommonComponentState();
        [DataMember] public List<CommonComponentState> ExecutionHistory { get; set; } = new List<CommonComponentState>();
        public ITypeConfiguration ActiveDeviceType { get; set; }
        [DataMember] public string DtmSystemGuiLabel { get; set; }
        [DataMember] public string DtmSystemTag { get; set; }
    }

    public partial class CommonComponentState
    {
        public DtmOperationInformation DtmOperations { get; set; } = new DtmOperationInformation(new string[0], new string[0]);
        [DataMember] public InteractionControllerInformation CommunicationManager { get; set; } = new InteractionControllerInformation();
        [DataMember] public InteractionControllerInformation ExecutionEngine { get; set; } = new InteractionControllerInformation();
        [DataMember] public InteractionControllerInformation MiscellaneousManagers { get; set; } = new InteractionControllerInformation();
        [DataMember] public LifetimeManagerInformation LifetimeManager { get; set; } = new LifetimeManagerInformation();
    }

    [DataContract]
    public class LifetimeManagerInformation
    {
        [DataMember] public InteractionControllerInformation FrameApplication { get; set; } = new InteractionControllerInformation();
        [DataMember] public InteractionControllerInformation Lifetime { get; set; } = new InteractionControllerInformation();
    }

    public partial class InteractionControllerInformation
    {
        [DataMember] public List<string> RunningOperations { get; set; } = new List<string>();
        [DataMember] public SchedulerInfo IncomingScheduler { get; set; } = new SchedulerInfo();
        [DataMember] public SchedulerInfo OutgoingScheduler { get; set; } = new SchedulerInfo();
    }

    public partial class SchedulerInfo
    {
        [DataMember] public List<string> PendingSignalOperations { get; set; } = new List<string>();
        [DataMember] public List<string> PendingTaskOperations { get; set; } = new List<string>();
        [DataMember] public string ActiveSignalOperation { get; set; }
        [DataMember] public string ActiveTaskOperation { get; set; }
    }
}

namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
    using System;

    public partial class DtmOperation
    {
        /// <summary>True once the operation ended cancelled.</summary>
        public bool IsCancelled => Status == DtmOperationStatus.Cancelled;

        /// <summary>Requests cancellation of the operation behind a Begin… call.</summary>
        public static void Cancel(IAsyncResult asyncResult)
        {
            AsOperation(asyncResult).Cancel();
        }
    }

    public static class DtmOperationResultExtensions
    {
        /// <summary>Waits for the operation; true when it completed without exception.</summary>
        public static bool IsCompletedSuccessful(this DtmOperation operation)
        {
            return operation.TryGetResult(out Exception _);
        }

        /// <summary>Waits for the operation; its result, or <paramref name="defaultValue"/> when it failed or was cancelled.</summary>
        public static TResult GetResultOrDefault<TResult>(this DtmOperation<TResult> operation, TResult defaultValue)
        {
            return operation.TryGetResult(out TResult result, out Exception _) ? result : defaultValue;
        }
    }
}
