// Stands in for: FDT 2 .NET standard, Fdt.Dtm and neighbours: the DTM-side interfaces and data objects.
// Plain declarations: only the types and members the DTM parts use.
namespace Fdt
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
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

    [DataContract]
    public class InvokeId : FdtDatatype<InvokeId>
    {
    }
}

namespace Fdt.Deployment
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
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

    public enum UiControlType
    {
        Dialog,
        DocumentTarget,
        Secondary,
        Window,
    }
}

namespace Fdt.Dtm.AccessControl
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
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

    public interface IDeviceModelRoleAccess
    {
    }
}

namespace Fdt.ProcessImage
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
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

    public interface IProcessImage
    {
    }
}

namespace Fdt.Dtm
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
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

    [DataContract]
    public class DtmRequestMessage : FdtDatatype<DtmRequestMessage>
    {
    }

    [DataContract]
    public class DtmResponseMessage : FdtDatatype<DtmResponseMessage>
    {
    }

    [DataContract]
    public class DtmEventMessage : FdtDatatype<DtmEventMessage>
    {
    }

    [DataContract]
    public class DeviceIdentInfo : FdtDatatype<DeviceIdentInfo>
    {
    }

    [DataContract]
    public class DeviceIdentValue<T> : FdtDatatype<DeviceIdentValue<T>>
    {
    }

    [DataContract]
    public class ProtocolDeviceIdentInfo : DeviceIdentInfo
    {
    }

    [DataContract]
    public class DeviceScanInfo : FdtDatatype<DeviceScanInfo>
    {
    }

    [DataContract]
    public class DeviceScanInfo<T> : DeviceScanInfo
    {
    }

    [DataContract]
    public class DeviceIdentMatchResult : FdtDatatype<DeviceIdentMatchResult>
    {
    }

    public delegate void DeviceStatusChangedEventHandler(Guid dtmSystemTag, DeviceStatus deviceStatus);

    public enum DeviceSupportLevel
    {
        NotSupported,
        GenericSupport,
        IdentSupport,
        ProfileSupport,
        BlockspecificProfileSupport,
        SpecificSupport,
        Manufacturer,
        DeviceFamily,
        Device,
        ProfileSpecificDevice,
    }

    [DataContract]
    public class DeviceTypeInfo : FdtDatatype<DeviceTypeInfo>
    {
    }

    [DataContract]
    public class DeviceStatus : FdtDatatype<DeviceStatus>
    {
    }

    public interface IHardwareInformation
    {
        IAsyncResult BeginHardwareScan(Guid protocolId, ProgressCallback progress, AsyncCallback callback, object asyncState);
        DeviceScanInfo EndHardwareScan(IAsyncResult asyncResult);
        void CancelHardwareScan(IAsyncResult asyncResult);
    }

    public interface IOnlineOperation
    {
        SupportedTransfer SupportedTransfers { get; }
        event DeviceStatusChangedEventHandler DeviceStatusChanged;
        IAsyncResult BeginReadDataFromDevice(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndReadDataFromDevice(IAsyncResult asyncResult);
        void CancelReadDataFromDevice(IAsyncResult asyncResult);
        IAsyncResult BeginWriteDataToDevice(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndWriteDataToDevice(IAsyncResult asyncResult);
        void CancelWriteDataToDevice(IAsyncResult asyncResult);
        IAsyncResult BeginReadDeviceStatus(ProgressCallback progress, AsyncCallback callback, object asyncState);
        DeviceStatus EndReadDeviceStatus(IAsyncResult asyncResult);
    }

    public interface IReporting
    {
        ReportInfo Reports { get; }
        IAsyncResult BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState);
        string EndGenerateReport(IAsyncResult asyncResult);
        void CancelGenerateReport(IAsyncResult asyncResult);
    }

    public interface IDtmUiMessaging
    {
        DtmMessageTypes UiMessageTypes { get; }
        event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;
        IAsyncResult BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState);
        FdtList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult);
        void CancelSendMessages(IAsyncResult asyncResult);
    }

    public interface IComparison
    {
    }

    [DataContract]
    public class DtmMessageTypes : FdtDatatype<DtmMessageTypes>
    {
    }

    public delegate void DtmUiEventOccuredEventHandler(Guid dtmSystemTag, FdtList<DtmEventMessage> eventMessages);

    public enum OnlineState
    {
        Offline,
        OnlineIdentifications,
        OnlineDifferences,
        OnlineMonitoringStarted,
        OnlineMonitoringStopped,
    }

    public enum StatusFlag
    {
        PnFunctionCheck,
        PnInvalidParameter,
        PnMaintenanceDemanded,
        PnMaintenanceRequired,
        PnOutOfSpecification,
    }

    [Flags]
    public enum SupportedTransfer
    {
        None = 0,
        Upload = 1,
        Download = 2,
    }

    [DataContract]
    public class DeviceClassification : FdtDatatype<DeviceClassification>
    {
    }

    public interface IDtmProxy
    {
    }

    [DataContract]
    public class DtmInfo : FdtDatatype<DtmInfo>
    {
    }

    [DataContract]
    public class TypeInfo : FdtDatatype<TypeInfo>
    {
    }

    [DataContract]
    public class ChildTopologyNodes : FdtDatatype<ChildTopologyNodes>
    {
    }

    [DataContract]
    public class ParentTopologyNodes : FdtDatatype<ParentTopologyNodes>
    {
    }

    [DataContract]
    public class SiblingTopologyNodes : FdtDatatype<SiblingTopologyNodes>
    {
    }

    [DataContract]
    public class SiblingFilter : FdtDatatype<SiblingFilter>
    {
    }
}

namespace Fdt.Dtm.Functions
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.DataAccess;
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

    [DataContract]
    public class FunctionInfo : FdtDatatype<FunctionInfo>
    {
    }

    [DataContract]
    public class UiFunction : FdtDatatype<UiFunction>
    {
    }

    public interface IFunctionController
    {
    }

    public interface ICommandFunction
    {
    }
}

namespace Fdt.Dtm.Ui
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.Reporting;
    using Fdt.Frame;
    using Fdt.Frame.Ui;
    using Fdt.Frame.Storage;
    using Fdt.Frame.AuditTrail;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.CommonComponent.Contract.Topology;

    public enum UiOperationMode
    {
        Edit,
        OnlineOnly,
        OfflineOnlyForDeviceConcern,
    }
}

namespace Fdt.Dtm.Reporting
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Fdt;
    using Fdt.Communication;
    using Fdt.Dtm;
    using Fdt.Dtm.Network;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.Ui;
    using Fdt.Frame;
    using Fdt.Frame.Ui;
    using Fdt.Frame.Storage;
    using Fdt.Frame.AuditTrail;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.CommonComponent.Contract.Topology;

    [DataContract]
    public class ReportInfo : FdtDatatype<ReportInfo>
    {
    }
}
