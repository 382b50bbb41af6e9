/*
 * Builds the dependency-injection container for one GUI Adapter instance. Services registered with
 * PerContainerLifetime resolve to one object per container, while those registered without a
 * lifetime are created anew on each request. Interfaces that share an implementation are mapped
 * through factories, so the environment, function manager and view each resolve to a single shared
 * object.
 */
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using ZenbeFen.FdiDtm.DeviceModelManagement.Licensing;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.FdtLayer;
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.DtmAdapter.UserInterface.GuiFunctionManagement;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.DtmAdapter.UserInterface
{
    /// <summary>
    ///   Provides GUI Adapter service container.
    /// </summary>
    internal static class GuiAdapterServiceContainer
    {
        /// <summary>
        ///   Creates a new empty IoC container.
        /// </summary>
        /// <returns>IoC container.</returns>
        public static IServiceContainer CreateEmpty() => DtmAdapterServiceContainer.CreateEmpty();

        /// <summary>
        ///   Creates a new IoC container with GUI Adapter services.
        /// </summary>
        /// <returns>IoC container.</returns>
        public static IServiceContainer CreateNew()
        {
            var ioc = CreateEmpty();

            // No lifetime is given, so each resolution of these database services yields a new
            // object.
            ioc.Register<IDbLogger, DbLogger>();
            ioc.Register<IDbEngineSettings, DbEngineSettings>();
            ioc.Register<IDbEngine, DbEngine>();
            ioc.Register<ILocalizer, DbLocalizer>(new PerContainerLifetime());
            //Keep LicenseValidator as reference for tenant identification in customized DTMs and license DB access access
            ioc.Register <ILicenseValidator, LicenseValidator>(new PerContainerLifetime());
            ioc.Register<DtmInstanceId>();
            ioc.Register<IDtmLogger, DtmLogger>(new PerContainerLifetime());


            ioc.Register<IGuiAdapterEnvironment, GuiAdapterEnvironment>(new PerContainerLifetime());
            // Forwarding through a factory makes both base environment interfaces return the same
            // per-container GuiAdapterEnvironment; mapping them to the class directly would create
            // separate environments.
            ioc.Register<IDtmServiceEnvironment>(factory => factory.GetInstance<IGuiAdapterEnvironment>());
            ioc.Register<IDtmAdapterServiceEnvironment>(factory => factory.GetInstance<IGuiAdapterEnvironment>());

            ioc.Register<GuiFunctionManager>(new PerContainerLifetime());
            // IDtmUiMessaging resolves to the same GuiFunctionManager object for the same reason.
            ioc.Register<Fdt.Dtm.IDtmUiMessaging>(factory => factory.GetInstance<GuiFunctionManager>());
            ioc.Register<Fdt.Dtm.Ui.IDtmUiFunctionNonModal, Fdt.Dtm.CommonComponent.UserInterface.UserInterfaceFunction>(new PerContainerLifetime());
            ioc.Register<GuiFunctionAdapterViewModel>(new PerContainerLifetime());
            // The factory binds the view to the per-container view model, and the view is itself
            // per container, so each container holds one view paired with one view model.
            ioc.Register<GuiFunctionAdapterView>(factory => new GuiFunctionAdapterView
            {
                DataContext = factory.GetInstance<GuiFunctionAdapterViewModel>()
            },
                                                 new PerContainerLifetime());

            ioc.Register<GuiAdapterHost>(new PerContainerLifetime());

	
            ioc.Register<GuiMessageClientProxy>(new PerContainerLifetime());
           

            ioc.Register<Fdt.Frame.IFrame, FdtFrame>(new PerContainerLifetime());
            ioc.Register<Fdt.Frame.Ui.IFrameUi, FrameUi>(new PerContainerLifetime());
            ioc.Register<Fdt.Frame.IAuditTrail, FrameAuditTrailStub>(new PerContainerLifetime());
            ioc.Register<Fdt.Frame.ITrace, FrameTraceStub>(new PerContainerLifetime());
            ioc.Register<Fdt.Frame.ITopology, FrameTopologyStub>(new PerContainerLifetime());

            // Nothing is resolved here, so a missing dependency only surfaces when GetInstance is
            // called.
            return ioc;
        }
    }
}
