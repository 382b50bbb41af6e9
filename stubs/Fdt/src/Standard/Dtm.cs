// Stands in for: FDT 2 .NET standard, Fdt.Dtm and neighbours: the DTM-side interfaces and data objects.
// Plain declarations: only the types and members the DTM parts use.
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

namespace Fdt
{
    /// <summary>Identifies one invocation of a user interface function.</summary>
    [DataContract]
    public class InvokeId : FdtDatatype<InvokeId>
    {
        public InvokeId()
            : this(Guid.NewGuid())
        {
        }

        public InvokeId(Guid id)
        {
            Id = id;
        }

        [DataMember] public Guid Id { get; set; }

        public override string ToString() => Id.ToString();
    }
}

namespace Fdt.Deployment
{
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
    public interface IDeviceModelRoleAccess
    {
    }
}

namespace Fdt.ProcessImage
{
    public interface IProcessImage
    {
    }
}

namespace Fdt.Dtm
{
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

    /// <summary>Identification a device type supports for one protocol; matched against scanned devices.</summary>
    [DataContract]
    public abstract class DeviceIdentInfo : FdtDatatype<DeviceIdentInfo>
    {
        [DataMember] public DeviceSupportLevel SupportLevel { get; set; }

        /// <summary>The protocol the identification is for.</summary>
        public abstract Guid ProtocolId { get; }

        /// <summary>The manufacturer value of the protocol-specific identification, as text.</summary>
        public abstract DeviceIdentValue<string> ManufacturerId { get; }

        /// <summary>The device type value of the protocol-specific identification, as text (null when the protocol has none).</summary>
        public abstract DeviceIdentValue<string> DeviceTypeId { get; }

        public abstract DeviceIdentValue<string> SoftwareRevision { get; }

        public abstract DeviceIdentValue<string> HardwareRevision { get; }

        /// <summary>Further values of the protocol, each named by its ProtocolSpecificName.</summary>
        public abstract FdtList<DeviceIdentValue<string>> ProtocolSpecificProperties { get; }

        /// <summary>Compares the identification with what a hardware scan found.</summary>
        public abstract DeviceIdentMatchResult Match(DeviceScanInfo deviceScanInfo);
    }

    [DataContract]
    public class DeviceIdentInfo<T> : DeviceIdentInfo
        where T : ProtocolDeviceIdentInfo
    {
        public DeviceIdentInfo(DeviceSupportLevel supportLevel, T protocolSpecificIdentInfo)
        {
            SupportLevel = supportLevel;
            ProtocolSpecificIdentInfo = protocolSpecificIdentInfo;
        }

        [DataMember] public T ProtocolSpecificIdentInfo { get; set; }

        public override FdtList<DeviceIdentValue<string>> ProtocolSpecificProperties => ProtocolSpecificIdentInfo.ProtocolSpecificProperties;

        public override Guid ProtocolId => ProtocolSpecificIdentInfo.ProtocolId;

        public override DeviceIdentValue<string> ManufacturerId => ProtocolSpecificIdentInfo.ManufacturerIdent?.ToText();

        public override DeviceIdentValue<string> DeviceTypeId => ProtocolSpecificIdentInfo.DeviceTypeIdent?.ToText();

        public override DeviceIdentValue<string> SoftwareRevision => ProtocolSpecificIdentInfo.SoftwareRevisionIdent?.ToText();

        public override DeviceIdentValue<string> HardwareRevision => ProtocolSpecificIdentInfo.HardwareRevisionIdent?.ToText();

        public override DeviceIdentMatchResult Match(DeviceScanInfo deviceScanInfo)
        {
            var result = ProtocolSpecificIdentInfo.Match(deviceScanInfo);
            result.SupportLevel = SupportLevel;
            return result;
        }
    }

    public enum MatchErrorType
    {
        ValueMismatch,
        NoValue,
    }

    /// <summary>Base of the identification values, whatever their type.</summary>
    [DataContract]
    public abstract class DeviceIdentValue : FdtDatatype<DeviceIdentValue>
    {
        /// <summary>Name of a protocol-specific property this value stands for.</summary>
        [DataMember] public string ProtocolSpecificName { get; set; }

        /// <summary>True when <paramref name="scanned"/> fits this value; otherwise false with the kind of mismatch.</summary>
        public abstract bool Match(object scanned, out MatchErrorType? error);

        /// <summary>The same value with its value as invariant text (name and regular expressions kept).</summary>
        public abstract DeviceIdentValue<string> ToText();
    }

    /// <summary>One identification value: a fixed value, or regular expressions its text must match.</summary>
    [DataContract]
    public class DeviceIdentValue<T> : DeviceIdentValue
    {
        public DeviceIdentValue()
        {
        }

        public DeviceIdentValue(T value)
        {
            Value = value;
        }

        public DeviceIdentValue(FdtList<RegularExpression> regularExpressions)
        {
            RegularExpressions = regularExpressions;
        }

        [DataMember] public T Value { get; set; }
        [DataMember] public FdtList<RegularExpression> RegularExpressions { get; set; }

        public override DeviceIdentValue<string> ToText()
        {
            return new DeviceIdentValue<string>
            {
                Value = Value == null ? null : Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture),
                RegularExpressions = RegularExpressions,
                ProtocolSpecificName = ProtocolSpecificName,
            };
        }

        public override bool Match(object scanned, out MatchErrorType? error)
        {
            error = null;
            if (scanned == null)
            {
                error = MatchErrorType.NoValue;
                return RegularExpressions != null && RegularExpressions.Count > 0 && RegularExpressions.Exists(e => e.Text == ".*");
            }
            var text = Convert.ToString(scanned, System.Globalization.CultureInfo.InvariantCulture);
            bool matches = RegularExpressions != null && RegularExpressions.Count > 0
                ? RegularExpressions.Exists(e => System.Text.RegularExpressions.Regex.IsMatch(text, e.Text))
                : Value != null && Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture) == text;
            error = matches ? (MatchErrorType?)null : MatchErrorType.ValueMismatch;
            return matches;
        }
    }

    /// <summary>The protocol-specific part of a device identification.</summary>
    [DataContract]
    public abstract class ProtocolDeviceIdentInfo : FdtDatatype<ProtocolDeviceIdentInfo>
    {
        [DataMember] public Guid ProtocolId { get; set; }
        [DataMember] public FdtList<DeviceIdentValue<string>> ProtocolSpecificProperties { get; set; } = new FdtList<DeviceIdentValue<string>>();

        /// <summary>The value that identifies the manufacturer.</summary>
        public abstract DeviceIdentValue ManufacturerIdent { get; }

        /// <summary>The value that identifies the device type; null when the protocol has none.</summary>
        public virtual DeviceIdentValue DeviceTypeIdent => null;

        public virtual DeviceIdentValue SoftwareRevisionIdent => null;

        public virtual DeviceIdentValue HardwareRevisionIdent => null;

        /// <summary>Compares with the protocol-specific part of <paramref name="deviceScanInfo"/>.</summary>
        public abstract DeviceIdentMatchResult Match(DeviceScanInfo deviceScanInfo);
    }

    /// <summary>What a hardware scan found for one device.</summary>
    [DataContract]
    public abstract class DeviceScanInfo : FdtDatatype<DeviceScanInfo>
    {
        [DataMember] public Guid ProtocolId { get; set; }

        /// <summary>The manufacturer id the scan read (from the protocol-specific scan info), or null.</summary>
        public object ManufacturerId
        {
            get
            {
                switch (GetProtocolSpecificScanInfo())
                {
                    case Fdt.Datatypes.Hart.HartDeviceScanInfo hart: return hart.ManufacturerIdentificationCode;
                    case Fdt.Dtm.Profibus.ProfibusDeviceScanInfo profibus: return profibus.ManufacturerId;
                    default: return null;
                }
            }
        }

        protected virtual object GetProtocolSpecificScanInfo() => null;
    }

    [DataContract]
    public class DeviceScanInfo<T> : DeviceScanInfo
    {
        /// <summary>The protocol is the one the protocol-specific scan info names.</summary>
        public DeviceScanInfo(T protocolSpecificScanInfo)
        {
            ProtocolSpecificScanInfo = protocolSpecificScanInfo;
            switch (protocolSpecificScanInfo)
            {
                case Fdt.Datatypes.Hart.HartDeviceScanInfo hart: ProtocolId = hart.BusProtocolId; break;
                case Fdt.Dtm.Profibus.ProfibusDeviceScanInfo profibus: ProtocolId = profibus.ProtocolId; break;
                case Fdt.Dtm.Profinet.PnDeviceScanInfo profinet: ProtocolId = profinet.BusProtocolId; break;
            }
        }

        [DataMember] public T ProtocolSpecificScanInfo { get; set; }

        protected override object GetProtocolSpecificScanInfo() => ProtocolSpecificScanInfo;
    }

    public enum MatchLevel
    {
        NoMatch,
        PartialMatch,
        FullMatch,
    }

    /// <summary>Result of matching a device identification with a scanned device: the values that differ.</summary>
    [DataContract]
    public class DeviceIdentMatchResult : FdtDatatype<DeviceIdentMatchResult>
    {
        [DataMember] public MatchLevel MatchLevel { get; set; }
        [DataMember] public DeviceSupportLevel SupportLevel { get; set; }
        [DataMember] public MatchErrorType? ManufacturerIdError { get; set; }
        [DataMember] public MatchErrorType? DeviceTypeIdError { get; set; }
        [DataMember] public FdtList<string> ProtocolSpecificPropertyErrors { get; set; } = new FdtList<string>();

        /// <summary>No match when the manufacturer or device type differs, partial when only other values differ.</summary>
        public static DeviceIdentMatchResult From(MatchErrorType? manufacturerIdError, MatchErrorType? deviceTypeIdError, FdtList<string> propertyErrors)
        {
            propertyErrors = propertyErrors ?? new FdtList<string>();
            return new DeviceIdentMatchResult
            {
                ManufacturerIdError = manufacturerIdError,
                DeviceTypeIdError = deviceTypeIdError,
                ProtocolSpecificPropertyErrors = propertyErrors,
                MatchLevel = manufacturerIdError != null || deviceTypeIdError != null ? MatchLevel.NoMatch
                    : propertyErrors.Count > 0 ? MatchLevel.PartialMatch : MatchLevel.FullMatch,
            };
        }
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
    public partial class DeviceTypeInfo : FdtDatatype<DeviceTypeInfo>
    {
    }

    [DataContract]
    public partial class DeviceStatus : FdtDatatype<DeviceStatus>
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
        event Fdt.Frame.Storage.TransactionStartedEventHandler TransactionStarted;
        event Fdt.Frame.Storage.TransactionCommittedEventHandler TransactionCommitted;
        event Fdt.Frame.Storage.TransactionClosedEventHandler TransactionClosed;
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
        WaitingForOnline,
        Connecting,
        Online,
        WaitingForOffline,
        Disconnecting,
        Disturbed,
    }

    public enum StatusFlag
    {
        PnFunctionCheck,
        PnInvalidParameter,
        PnMaintenanceDemanded,
        PnMaintenanceRequired,
        PnOutOfSpecification,
        Good,
        Failure,
        FunctionCheck,
        OutOfSpecification,
        MaintenanceRequired,
    }

    [Flags]
    public enum SupportedTransfer
    {
        None = 0,
        Upload = 1,
        Download = 2,
    }

    [DataContract]
    public partial class DeviceClassification : FdtDatatype<DeviceClassification>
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

    [DataContract]
    public class RegularExpression : FdtDatatype<RegularExpression>
    {
        public RegularExpression(string text)
        {
            Text = text;
        }
        [DataMember] public string Text { get; set; }
    }

    /// <summary>A document that comes with a device type (manual, certificate, ...).</summary>
    [DataContract]
    public class Document : FdtDatatype<Document>
    {
        public enum DocumentClassification
        {
            UserManual,
            Certificate,
            Other,
            External,
        }

        public Document(Uri reference, string label, DocumentClassification classification, string description)
        {
            Reference = reference;
            Label = label;
            Classification = classification;
            Description = description;
        }

        [DataMember] public Uri Reference { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public DocumentClassification Classification { get; set; }
        [DataMember] public string Description { get; set; }
    }

    [DataContract]
    public partial class DatasetFormats : FdtDatatype<DatasetFormats>
    {
    }

    [DataContract]
    public partial class DatasetFormat : FdtDatatype<DatasetFormat>
    {
    }
}

namespace Fdt.Dtm.Functions
{
    /// <summary>The functions a DTM offers.</summary>
    [DataContract]
    public partial class FunctionInfo : FdtDatatype<FunctionInfo>
    {
        [DataMember] public FdtList<FunctionItem> FunctionItems { get; set; }
    }

    [DataContract]
    [KnownType(typeof(UiFunction))]
    public class FunctionItem : FdtDatatype<FunctionItem>
    {
    }

    /// <summary>A user interface function of a DTM.</summary>
    [DataContract]
    public class UiFunction : FunctionItem
    {
        public UiFunction(int functionId, string label, bool enabled, bool hidden)
        {
            FunctionId = functionId;
            Label = label;
            Enabled = enabled;
            Hidden = hidden;
        }

        [DataMember] public int FunctionId { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public bool Enabled { get; set; }
        [DataMember] public bool Hidden { get; set; }
        [DataMember] public string Descriptor { get; set; }
        [DataMember] public Fdt.ApplicationId? ApplicationId { get; set; }
    }

    public interface IFunctionController
    {
        void SetFunctions(FunctionInfo functionInfo);
        void SendUiFunctionEvent(DtmEventMessage eventMessage);
    }

    public interface ICommandFunction
    {
    }

    public enum StandardActionId
    {
        Ok,
        Apply,
        Cancel,
        Close,
        OnClose,
    }

    /// <summary>A standard action (OK, Apply, Close, ...) a DTM user interface offers the frame.</summary>
    [DataContract]
    public class StandardActionItem : FdtDatatype<StandardActionItem>
    {
        public StandardActionItem(bool enabled, StandardActionId actionId)
        {
            Enabled = enabled;
            ActionId = actionId;
        }

        [DataMember] public bool Enabled { get; set; }
        [DataMember] public StandardActionId ActionId { get; set; }
    }

    /// <summary>An action of the DTM's own a user interface offers the frame.</summary>
    [DataContract]
    public class ApplicationSpecificActionItem : FdtDatatype<ApplicationSpecificActionItem>
    {
        public ApplicationSpecificActionItem(bool enabled, int actionId, string label, string descriptor)
        {
            Enabled = enabled;
            ActionId = actionId;
            Label = label;
            Descriptor = descriptor;
        }

        [DataMember] public bool Enabled { get; set; }
        [DataMember] public int ActionId { get; set; }
        [DataMember] public string Label { get; set; }
        [DataMember] public string Descriptor { get; set; }
    }
}

namespace Fdt.Dtm.Ui
{
    public enum UiOperationMode
    {
        Edit,
        OnlineOnly,
        OfflineOnlyForDeviceConcern,
    }

    public interface IDtmUiControlFunction
    {
    }

    public interface IDtmUiFunctionNonModal : IDtmUiControlFunction
    {
    }

    public interface IStandardActions
    {
    }

    public interface IApplicationSpecificActions
    {
    }
}

namespace Fdt.Dtm.Reporting
{
    [DataContract]
    public partial class ReportInfo : FdtDatatype<ReportInfo>
    {
    }
}
