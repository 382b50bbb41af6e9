/*
 * Builds the dependency-injection container for a DTM adapter by adding adapter registrations on
 * top of the base DTM container: environment, state machine, logging and configuration, managers,
 * GUI connectors, database services, protocol factories, FDT 1.2 host plumbing and frame-layer
 * services. Most types use PerContainerLifetime, so each container hands out one shared instance
 * of them. Several interfaces are registered as factories that resolve another registration and
 * return that same object. Two private initializers assemble objects from other services in the
 * same container, so those services must be resolvable when the initializer first runs.
 */
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.FdiDtm;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.FdiDtm.ProtocolSupport;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.ProtocolSupport;
using ZenbeFen.DtmAdapter.Managers;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using ZenbeFen.DtmAdapter.StateMaschine;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host;
using ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Threading.UIThread;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDTOutgoingCallAdapter;
using ZenbeFen.DtmAdapter.Managers.DatasetManagement;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
using FunctionManager = ZenbeFen.DtmAdapter.Managers.FunctionManager;
using CommunicationManager = ZenbeFen.DtmAdapter.Managers.CommunicationManager;

namespace ZenbeFen.DtmAdapter
{
    internal static class DtmAdapterServiceContainer
    {
        /// <summary>
        /// Returns the base container without any adapter registrations; CreateNew starts from it.
        /// </summary>
        public static IServiceContainer CreateEmpty()
        {
            return DtmServiceContainer.CreateEmpty();
        }

        public static IServiceContainer CreateNew()
        {

            IServiceContainer container = CreateEmpty();

            // The environment is shared per container, and the two registrations below return this
            // same instance under other interfaces.
            container.Register<IDtmAdapterEnvironment, DtmAdapterEnvironment>(new PerContainerLifetime());

            // These delegate registrations give no lifetime, but each delegate resolves the
            // per-container environment, so all three environment interfaces yield one object.
            container.Register<IDtmServiceEnvironment>(factory => factory.GetInstance<IDtmAdapterEnvironment>());
            container.Register<IDtmAdapterServiceEnvironment>(factory => factory.GetInstance<IDtmAdapterEnvironment>());

            // No lifetime is given, so LightInject's default (transient) applies and each resolve
            // creates a new DtmMain.
            container.Register<Fdt.Dtm.IDtm, Fdt.Dtm.CommonComponent.Core.DtmMain>();
            container.Register<DtmStateMachine>(new PerContainerLifetime());

            container.Register<Fdt.Dtm.CommonComponent.Contract.IDtmLogger, Fdt.Dtm.CommonComponent.Infrastructure.Logging.DtmLogger>(new PerContainerLifetime());
            // The configuration is built once per container by DtmConfigurationInitializer;
            // IDtmResources is that same object cast, so the resolve throws InvalidCastException
            // if the configuration does not implement IDtmResources.
            container.Register<Fdt.Dtm.CommonComponent.Contract.Configuration.IDtmConfiguration>(DtmConfigurationInitializer, new PerContainerLifetime());
            container.Register<Fdt.Dtm.CommonComponent.Contract.Configuration.IDtmResources>(factory => (Fdt.Dtm.CommonComponent.Contract.Configuration.IDtmResources)factory.GetInstance<Fdt.Dtm.CommonComponent.Contract.Configuration.IDtmConfiguration>());

            container.Register<CatalogManager>(new PerContainerLifetime());
            container.Register<FunctionManager>(new PerContainerLifetime());
            container.Register<LifetimeManager>(new PerContainerLifetime());
            container.Register<ParameterManager>(new PerContainerLifetime());
            container.Register<CommunicationManager>(new PerContainerLifetime());
            container.Register<ProgressManager>(new PerContainerLifetime());
            container.Register<DocumentationManager>(new PerContainerLifetime());
            container.Register<ChannelManager>(new PerContainerLifetime());

            container.Register<IGuiMessageConnector, GuiMessageConnector>(new PerContainerLifetime());
            // The proxy is registered under the name "LazyProxy", so unnamed resolves of
            // IGuiMessageConnector still return GuiMessageConnector, which the next line casts to
            // IGuiNotificationController.
            container.Register<IGuiMessageConnector, GuiMessageConnectorProxy>("LazyProxy", new PerContainerLifetime());
            container.Register<IGuiNotificationController>(factory => (IGuiNotificationController)factory.GetInstance<IGuiMessageConnector>());

            // Logger, settings and engine have no lifetime and are transient; only the localizer
            // is shared per container.
            container.Register<IDbLogger, DbLogger>();
            container.Register<IDbEngineSettings, DbEngineSettings>();
            container.Register<IDbEngine, DbEngine>();
            container.Register<ILocalizer, DbLocalizer>(new PerContainerLifetime());

            container.Register<IDtmEnvironment, DtmEnvironmentDecorator>(new PerContainerLifetime());
            container.Register<ICommunicationProtocolProviderFactory, FdiDtm.CommunicationManagement.CommunicationProtocolProviderFactory>(new PerContainerLifetime());
            container.Register<IDtmAdapterCommunicationProtocolProviderFactory, DtmAdapterCommunicationProtocolProviderFactory>(new PerContainerLifetime());

            // IDtmCalls and ISignalConnector come from initializer delegates rather than
            // constructor injection, each run once per container.
            container.Register<IDtmCalls>(DtmMainAdapter.Fdt12HostInitializer, new PerContainerLifetime());
            container.Register<GuiThreadExecutionManager>(new PerContainerLifetime());
            container.Register<ISignalConnector>(DtmMainAdapterBusinessObjectInitializer, new PerContainerLifetime());
            container.Register<SignalSplitter>(new PerContainerLifetime());
            container.Register<FDT12HostConnector>(new PerContainerLifetime());
            container.Register<FdtOutgoingCallAdapter>(new PerContainerLifetime());
            container.Register<IOutgoingCallManager, OutgoingCallManager>(new PerContainerLifetime());
            // The event manager is the per-container call manager cast to IOutgoingEventManager,
            // so calls and events go through one object.
            container.Register<IOutgoingEventManager>(factory => (IOutgoingEventManager)factory.GetInstance<IOutgoingCallManager>());

            container.Register<DatasetTransactionController>(new PerContainerLifetime());
            container.Register<DatasetLockCounter>(new PerContainerLifetime());
            container.Register<DtmResourceConverter>(new PerContainerLifetime());
            container.Register<DeviceHealthController>(new PerContainerLifetime());

            // Frame services are shared per container; trace and topology are mapped to stub
            // types.
            container.Register<Fdt.Frame.IFrame, FdtLayer.FdtFrame>(new PerContainerLifetime());
            container.Register<Fdt.Frame.Ui.IFrameUi, FdtLayer.FdtFrameUi>(new PerContainerLifetime());
            container.Register<Fdt.Frame.IAuditTrail, FdtLayer.FdtAuditTrail>(new PerContainerLifetime());
            container.Register<Fdt.Frame.ITrace, FdtLayer.FrameTraceStub>(new PerContainerLifetime());
            container.Register<Fdt.Frame.ITopology, FdtLayer.FrameTopologyStub>(new PerContainerLifetime());

            return container;
        }

        /// <summary>
        /// Resolves the environment, creates a DeviceModelConfiguration and initializes it with the
        /// environment's root path and logger, passing null as the middle argument.
        /// </summary>
        private static Fdt.Dtm.CommonComponent.Contract.Configuration.IDtmConfiguration DtmConfigurationInitializer(IServiceFactory factory)
        {
            var environment = factory.GetInstance<IDtmAdapterEnvironment>();
            Fdt.Dtm.CommonComponent.Contract.Configuration.IDtmConfiguration result = new DeviceModelConfiguration();
            result.Initialize(environment.DtmRootPath, null, environment.Logger);
            return result;
        }

        private static ISignalConnector DtmMainAdapterBusinessObjectInitializer(IServiceFactory factory)
        {
            var environment = factory.GetInstance<IDtmAdapterEnvironment>();
            var lifetimeManager = factory.GetInstance<LifetimeManager>();
            var host = factory.GetInstance<FDT12HostConnector>();
            // All three arguments come from the same container, so the business object shares the
            // per-container lifetime manager and host connector with every other consumer.
            return new ZenbeFen.DtmAdapter.Managers.LifetimeManagement.DtmMainAdapterBusinessObject(environment, lifetimeManager, host);
        }
    }
}
