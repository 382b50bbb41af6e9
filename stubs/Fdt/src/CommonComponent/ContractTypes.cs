// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.Contract(.Configuration/.Topology/.UserInterface) and Infrastructure types other than the operation machinery.
// Plain declarations: only the types and members the DTM parts use.
namespace Fdt.Dtm.CommonComponent.Contract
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
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.CommonComponent.Contract.Topology;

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
    public class DtmDiagnosticInformation : FdtDatatype<DtmDiagnosticInformation>
    {
    }

    [DataContract]
    public class CommonComponentState : FdtDatatype<CommonComponentState>
    {
    }

    [DataContract]
    public class InteractionControllerInformation : FdtDatatype<InteractionControllerInformation>
    {
    }

    [DataContract]
    public class SchedulerInfo : FdtDatatype<SchedulerInfo>
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DtmDeviceModelAttribute : Attribute
    {
    }
}

namespace Fdt.Dtm.CommonComponent.Contract.Configuration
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
    using Fdt.Dtm.CommonComponent.Contract.UserInterface;
    using Fdt.Dtm.CommonComponent.Contract.Topology;

    [DataContract]
    public class TypeConfiguration : ITypeConfiguration
    {
    }

    [DataContract]
    public class DeviceTypeConfiguration : TypeConfiguration
    {
    }

    [DataContract]
    public class IdentityInfo : FdtDatatype<IdentityInfo>
    {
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
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DtmUserInterfaceFunctionAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DtmUserInterfaceFunctionControlAttribute : Attribute
    {
    }

    [DataContract]
    public class FdtBitmapInfo : FdtDatatype<FdtBitmapInfo>
    {
    }

    [DataContract]
    public class FdtIconInfo : FdtDatatype<FdtIconInfo>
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
}

namespace Fdt.Dtm.CommonComponent.Contract.Topology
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
    using Fdt.Dtm.CommonComponent.Contract.Topology;

    public interface IUserInterfaceConnector
    {
        IEnumerable<Type> KnownMessageTypes { get; }
        IAsyncResult BeginProcessMessages(IEnumerable<Fdt.Dtm.DtmRequestMessage> requestMessages, ProgressCallback<FdtList<Fdt.Dtm.DtmResponseMessage>> progressCallback, AsyncCallback callback, object asyncState);
        IEnumerable<Fdt.Dtm.DtmResponseMessage> EndProcessMessages(IAsyncResult asyncResult);
        void CancelProcessMessages(IAsyncResult asyncResult);
        void RegisterUserInterface(int functionId, Guid invokeId);
        void UnregisterUserInterface(Guid invokeId);
    }

    public interface IUserInterfaceFunction
    {
        object CreateControl();
    }

    public interface IUserInterfaceFunctionComponent
    {
    }

    public interface IUserInterfaceFunctionController
    {
    }

    [DataContract]
    public class UipWindowTracker : FdtDatatype<UipWindowTracker>
    {
    }

    public interface IDtmMessageConnector
    {
    }
}


