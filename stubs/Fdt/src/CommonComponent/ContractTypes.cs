// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.Contract(.Configuration/.Topology/.UserInterface) and Infrastructure types other than the operation machinery.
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
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Contract;

namespace Fdt.Dtm.CommonComponent.Contract
{
    public interface IDeviceModel
    {
        void Initialize(IDtmComponent dtmComponent, DatasetState datasetState, FdtList<Fdt.Dtm.CommonComponent.Contract.Topology.ChangedTopologyNodes> newChildTopology, ProgressCallback progressCallback);
        IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndRelease(IAsyncResult asyncResult);
        Fdt.Dtm.AccessControl.IDeviceModelRoleAccess CreateDeviceModelRoleAccess(Guid roleId);
        IAsyncResult BeginCloseDeviceModelRoleAccess(Guid roleId, AsyncCallback callback, object asyncState);
        void EndCloseDeviceModelRoleAccess(IAsyncResult asyncResult);
        void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation);
        Fdt.Dtm.CommonComponent.Contract.UserInterface.IUserInterfaceConnector UserInterfaceConnector { get; }
        Fdt.Dtm.IOnlineOperation OnlineOperations { get; }
        Fdt.Dtm.Network.INetworkData NetworkData { get; }
        Fdt.Dtm.DataAccess.IInstanceData InstanceData { get; }
        Fdt.Dtm.IReporting Reporting { get; }
        Fdt.Dtm.IHardwareInformation HardwareInformation { get; }
        Fdt.Dtm.DataAccess.IDeviceData DeviceData { get; }
        Fdt.Dtm.Network.IPorts Ports { get; }
        ICommunicationController CommunicationController { get; }
        Fdt.Dtm.CommonComponent.Contract.Topology.ChildCommunicationChannel ChildCommunicationChannel { get; }
        Fdt.Dtm.CommonComponent.Contract.Topology.IChildDtmEvents ChildDtmEvents { get; }
        Fdt.Dtm.Functions.ICommandFunction CommandFunction { get; }
        Fdt.Dtm.IComparison Comparison { get; }
        Fdt.Dtm.CommonComponent.Contract.Configuration.IDeviceCustomConfiguration DeviceCustomConfiguration { get; }
        Fdt.Dtm.CommonComponent.Contract.UserInterface.IDtmMessageConnector DtmMessageConnector { get; }
        Fdt.Dtm.CommonComponent.Contract.Configuration.IInstanceCustomConfiguration InstanceCustomConfiguration { get; }
        Fdt.Dtm.Network.INetworkInfoValidation NetworkInfoValidation { get; }
        Fdt.Dtm.IO.IProcessData ProcessData { get; }
        Fdt.ProcessImage.IProcessImage ProcessImage { get; }
    }

    public interface ICommunicationController
    {
        void StartCommunication(ConnectMode onlineConnectMode);
        IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndStopCommunication(IAsyncResult asyncResult);
    }

    public enum ConnectMode
    {
        Offline,
        AutoConnectOnDemand,
        StayConnected,
    }

    public enum DisableReason
    {
        Online,
    }

    public enum DatasetState
    {
        Default,
        New,
        AllDataLoaded,
        ValidModified,
        InvalidModified,
        Copied,
        Reopened,
        Upgraded,
    }

    public enum DtmApplicationState
    {
        Created,
        Initialized,
        Running,
        Released,
    }

    [DataContract]
    public partial class DtmDiagnosticInformation : FdtDatatype<DtmDiagnosticInformation>
    {
    }

    [DataContract]
    public partial class CommonComponentState : FdtDatatype<CommonComponentState>
    {
    }

    [DataContract]
    public partial class InteractionControllerInformation : FdtDatatype<InteractionControllerInformation>
    {
    }

    [DataContract]
    public partial class SchedulerInfo : FdtDatatype<SchedulerInfo>
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DtmDeviceModelAttribute : Attribute
    {
    }

    [DataContract]
    public class LocaleId : FdtDatatype<LocaleId>
    {
    }
}

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
{
    /// <summary>A device type a DTM supports: its identity, dataset format, protocols and identifications per protocol.</summary>
    [DataContract]
    public class TypeConfiguration : ITypeConfiguration
    {
        [DataMember] private readonly Dictionary<Guid, List<Fdt.Dtm.DeviceIdentInfo>> _DeviceIdentInfos = new Dictionary<Guid, List<Fdt.Dtm.DeviceIdentInfo>>();

        public TypeConfiguration(IdentityInfo identity, DatasetFormatId datasetFormatId, BusCategory busCategory)
        {
            Identity = identity;
            DatasetFormatId = datasetFormatId;
            BusCategories = new FdtList<BusCategory>();
            if (busCategory != null)
            {
                BusCategories.Add(busCategory);
            }
        }

        [DataMember] public IdentityInfo Identity { get; set; }
        [DataMember] public DatasetFormatId DatasetFormatId { get; set; }
        [DataMember] public FdtList<BusCategory> BusCategories { get; set; }
        [DataMember] public string Date { get; set; }
        [DataMember] public string Descriptor { get; set; }

        public void AddBusCategory(BusCategory busCategory)
        {
            BusCategories.Add(busCategory);
        }

        /// <summary>Adds an identification the device type supports on <paramref name="busCategory"/>'s protocol.</summary>
        public void AddDeviceIdentInfo(BusCategory busCategory, Fdt.Dtm.DeviceIdentInfo deviceIdentInfo)
        {
            if (!_DeviceIdentInfos.TryGetValue(busCategory.ProtocolId, out var list))
            {
                list = new List<Fdt.Dtm.DeviceIdentInfo>();
                _DeviceIdentInfos.Add(busCategory.ProtocolId, list);
            }
            list.Add(deviceIdentInfo);
        }

        public IEnumerable<Fdt.Dtm.DeviceIdentInfo> GetDeviceIdentInfos(BusCategory busCategory)
        {
            return busCategory != null && _DeviceIdentInfos.TryGetValue(busCategory.ProtocolId, out var list) ? list.ToArray() : new Fdt.Dtm.DeviceIdentInfo[0];
        }
    }

    public enum DeviceTypeCategory
    {
        Device,
        Module,
        Gateway,
    }

    [Flags]
    public enum CommunicationCapability
    {
        None = 0,
        Online = 1,
    }

    /// <summary>A device type together with its category, communication capability and classification.</summary>
    [DataContract]
    public partial class DeviceTypeConfiguration : TypeConfiguration
    {
        public DeviceTypeConfiguration(DeviceTypeCategory category, IdentityInfo identity, DatasetFormatId datasetFormatId, BusCategory busCategory,
            CommunicationCapability communicationCapability, Fdt.Dtm.DeviceClassification deviceClassification)
            : base(identity, datasetFormatId, busCategory)
        {
            Category = category;
            CommunicationCapability = communicationCapability;
            DeviceClassification = deviceClassification;
        }

        [DataMember] public DeviceTypeCategory Category { get; set; }
        [DataMember] public CommunicationCapability CommunicationCapability { get; set; }
        [DataMember] public Fdt.Dtm.DeviceClassification DeviceClassification { get; set; }
    }

    [DataContract]
    public class IdentityInfo : FdtDatatype<IdentityInfo>
    {
        public IdentityInfo(Guid id, string name, string vendor, string version)
        {
            Id = id;
            Name = name;
            Vendor = vendor;
            Version = version;
        }

        /// <summary>With the id as text (a GUID).</summary>
        public IdentityInfo(string id, string name, string vendor, string version)
            : this(new Guid(id), name, vendor, version)
        {
        }

        [DataMember] public Guid Id { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string Vendor { get; set; }
        [DataMember] public string Version { get; set; }
    }

    public interface IDtmConfiguration
    {
        IdentityInfo DtmIdentity { get; }
        IEnumerable<CompatibleDatasetFormat> CompatibleDatasetFormats { get; }
        void Initialize(string dtmRootPath, IDtmCustomSettings customSettings, IDtmLogger logger);
        IEnumerable<TypeConfiguration> GetDeviceTypes(ProgressCallback progressCallback);
        TypeConfiguration GetDeviceType(Guid identifierWithoutEddGuidVersion);
    }

    public interface IDtmResources
    {
        IEnumerable<FdtBitmapInfo> GetFdtBitmaps(Guid deviceTypeId);
        IEnumerable<FdtIconInfo> GetFdtIcons(Guid deviceTypeId);
        System.Drawing.Icon GetIcon(string iconId);
        System.Drawing.Bitmap GetBitmap(string bitmapId);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DtmConfigurationAttribute : Attribute
    {
        public DtmConfigurationAttribute(string vendor, string name)
        {
            Vendor = vendor;
            Name = name;
        }

        public string Vendor { get; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DtmUserInterfaceFunctionAttribute : Attribute
    {
        public DtmUserInterfaceFunctionAttribute(int functionId)
        {
            FunctionId = functionId;
        }

        public int FunctionId { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DtmUserInterfaceFunctionControlAttribute : Attribute
    {
        public DtmUserInterfaceFunctionControlAttribute(Fdt.Deployment.UiControlType controlType)
        {
            ControlType = controlType;
        }

        public Fdt.Deployment.UiControlType ControlType { get; }
    }

    [DataContract]
    public partial class FdtBitmapInfo : FdtDatatype<FdtBitmapInfo>
    {
    }

    [DataContract]
    public partial class FdtIconInfo : FdtDatatype<FdtIconInfo>
    {
    }

    [DataContract]
    public class CompatibleDatasetFormat : FdtDatatype<CompatibleDatasetFormat>
    {
    }

    public enum PredefinedSemanticInfo
    {
        ConceptualImage,
        PhotoRealisticImage,
    }

    public interface IDeviceCustomConfiguration
    {
    }

    public interface IInstanceCustomConfiguration
    {
    }

    [DataContract]
    public class DatasetFormatId : FdtDatatype<DatasetFormatId>
    {
        public DatasetFormatId(Guid value)
        {
            Value = value;
        }

        [DataMember] public Guid Value { get; set; }
    }
}

namespace Fdt.Dtm.CommonComponent.Contract.Topology
{
    [DataContract]
    public class ChildCommunicationChannel : FdtDatatype<ChildCommunicationChannel>
    {
    }

    public interface IChildDtmEvents
    {
    }

    [DataContract]
    public class ChangedTopologyNodes : FdtDatatype<ChangedTopologyNodes>
    {
    }
}

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface
{
    public interface IUserInterfaceConnector
    {
        IEnumerable<Type> KnownMessageTypes { get; }
        IAsyncResult BeginProcessMessages(IEnumerable<Fdt.Dtm.DtmRequestMessage> requestMessages, ProgressCallback<FdtList<Fdt.Dtm.DtmResponseMessage>> progressCallback, AsyncCallback callback, object asyncState);
        IEnumerable<Fdt.Dtm.DtmResponseMessage> EndProcessMessages(IAsyncResult asyncResult);
        void CancelProcessMessages(IAsyncResult asyncResult);
        void RegisterUserInterface(int functionId, Guid invokeId);
        void UnregisterUserInterface(Guid invokeId);
    }

    public partial interface IUserInterfaceFunction
    {
        object CreateControl();
    }

    public partial interface IUserInterfaceFunctionComponent
    {
    }

    public partial interface IUserInterfaceFunctionController
    {
    }

    public interface IDtmMessageConnector
    {
    }
}


