/*
 * Builds the LightInject container that wires the DTM's services. CreateEmpty yields a bare
 * container with annotated constructor and property injection enabled, registered as its own
 * IServiceContainer. CreateNew starts from that and registers the loggers, database, licensing,
 * communication, managers, environment and FDT interface proxies. Registrations given
 * PerContainerLifetime share one instance per container, while those without a lifetime get a new
 * instance per request. Several interfaces are mapped by factory onto an already registered
 * per-container manager, so both names resolve to the same object.
 */
using ZenbeFen.FdiDtm.CommunicationManagement;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.FdiDtm.DatasetManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement.Licensing;
using ZenbeFen.FdiDtm.FdiLayer;
using ZenbeFen.FdiDtm.FdiLayer.ActionManagement;
using ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices;
using ZenbeFen.FdiDtm.FdtLayer;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.Infrastructure.LightInject;
using Fdi.DeviceModelServices.Managed;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.Network;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.IO;
using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.FdiDtm
{
    internal static class DtmServiceContainer
    {
        public static IServiceContainer CreateEmpty()
        {
            ServiceContainer ioc = new ServiceContainer { CompositionRootTypeExtractor = new EmptyCompositionRootTypeExtractor() };
            ioc.EnableAnnotatedConstructorInjection();
            ioc.EnableAnnotatedPropertyInjection();
            // Registering the container as itself lets classes such as DtmEnvironment receive it
            // through an [Inject] constructor parameter.
            ioc.RegisterInstance<IServiceContainer>(ioc);
            return ioc;
        }

        public static IServiceContainer CreateNew()
        {
            IServiceContainer ioc = CreateEmpty();
            ioc.Register<IDbLogger, DbLogger>();
            ioc.Register<IDbEngineSettings, DbEngineSettings>();
            ioc.Register<IDbEngine, DbEngine>();
            ioc.Register<ILocalizer, DbLocalizer>(new PerContainerLifetime());
            ioc.Register<ILicenseValidator, LicenseValidator>(new PerContainerLifetime());
            ioc.Register<ICommunicationProtocolProviderFactory, CommunicationProtocolProviderFactory>(
                new PerContainerLifetime());
            // The model services come from a factory call rather than a constructor, and that call
            // is made at most once per container.
            ioc.Register<IDeviceModelServices>(factory => DeviceModelServicesFactory.Create(), new PerContainerLifetime());
            ioc.Register<IDmsBuiltinDialogSupport, BuiltinDialogSupport>(new PerContainerLifetime());
            ioc.Register<IDeviceCommunication, DeviceCommunication>();
            ioc.Register<IDtmAuditTrail, DtmAuditTrail>(new PerContainerLifetime());
            ioc.Register<UipLockController>(new PerContainerLifetime());
            ioc.Register<DtmInstanceId>();
            // DtmEnvironment is per container and IDtmServiceEnvironment resolves through it, so
            // both interfaces yield the same environment object.
            ioc.Register<IDtmEnvironment, DtmEnvironment>(new PerContainerLifetime());
            ioc.Register<IDtmServiceEnvironment>(factory =>
                                                     factory.GetInstance<IDtmEnvironment>());
            ioc.Register<DeviceModelManager>(new PerContainerLifetime());
            ioc.Register<CommunicationManager>(new PerContainerLifetime());
            ioc.Register<DatasetManager>(new PerContainerLifetime());
            ioc.Register<FunctionManager>(new PerContainerLifetime());
            // This factory registration has no lifetime but still returns the single
            // FunctionManager, because its target is per container. The same holds for the
            // communication and subscription providers below.
            ioc.Register<ISlowCommunicationProtectorProvider>(factory => factory.GetInstance<FunctionManager>());
            ioc.Register<ReportManager>(new PerContainerLifetime());
            ioc.Register<DatasetLockController>(new PerContainerLifetime());

            // The instance and device data containers have no lifetime, so each resolution creates
            // a new container object.
            ioc.Register<IDtmInstanceData, InstanceDataContainer>();
            ioc.Register<IDtmDeviceData, DeviceDataContainer>();


            ioc.Register<IUserInterfaceConnector, UserInterfaceConnectorProxy>("LazyProxy");
            ioc.Register<IOnlineOperation, OnlineOperationProxy>("LazyProxy");
            ioc.Register<INetworkData, NetworkDataProxy>("LazyProxy");
            ioc.Register<IInstanceData, InstanceDataProxy>("LazyProxy");
            ioc.Register<IReporting, ReportingProxy>("LazyProxy");
            ioc.Register<IHardwareInformation, HardwareInformationProxy>("LazyProxy");
            ioc.Register<IDeviceData, DeviceDataProxy>("LazyProxy");
            ioc.Register<IPorts, PortsProxy>("LazyProxy");
            ioc.Register<IProcessData, ProcessDataProxy>("LazyProxy");
            ioc.Register<ICommunicationController, CommunicationControllerProxy>("LazyProxy");
            ioc.Register<ICommunicationProvider>(factory => factory.GetInstance<CommunicationManager>());
            ioc.Register<ISubscriptionProvider>(factory => factory.GetInstance<DeviceModelManager>());

            ioc.Register<ILogging, FdiLogger>(new PerContainerLifetime());
            ioc.Register<AboutBoxContent>();

            return ioc;
        }
    }
}
