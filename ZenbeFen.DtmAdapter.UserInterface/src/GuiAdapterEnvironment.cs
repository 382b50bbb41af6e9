using System;

using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
using Fdt.Dtm;
using ZenbeFen.InterpreterDtm.UserInterface.Interop;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Core.SignalExecution;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
using Fdt.Dtm.CommonComponent.Core.Managers;

namespace ZenbeFen.DtmAdapter.UserInterface
{
    /// <summary>
    ///   Represents GUI Adapter environment to be consumed only by service components.
    ///   It contains all shared resources that are needed by the service components.
    /// </summary>
    internal sealed class GuiAdapterEnvironment : DtmAdapterServiceEnvironment, IGuiAdapterEnvironment
    {
        #region constructor
        /// <summary>
        /// Uses the instance id's global id as the system tag; the id must be resolvable from the
        /// container when this is constructed.
        /// </summary>
        public GuiAdapterEnvironment([Inject] IServiceContainer ioc) : base(ioc)
        {
            DtmSystemTag = InstanceId.GlobalId;
        }

        /// <summary>
        /// The connector is cleared before the base release runs.
        /// </summary>
        public override void Release()
        {
            GuiConnector = null;
            base.Release();
        }

        #endregion

        #region factory

        /// <summary>
        ///   Creates a new instance of GUI Adapter environment.
        ///   Should never be called outside GUI Adapter host process for the components that are hosted
        ///   inside GUI Adapter host process.
        /// </summary>
        /// <param name="entryPoint">Creation data passed by entry point.</param>
        /// <returns>Environment.</returns>
        public static IGuiAdapterEnvironment NewInstance(object entryPoint = null)
        {
            var instanceId = new DtmInstanceId();
            GuiAdapterTestEnvironment.EntryPointCreated(instanceId, entryPoint);
            // A test hook can supply a container for this instance id; null falls back to a new
            // production container.
            var ioc = GuiAdapterTestEnvironment.GetIoC(instanceId) ?? GuiAdapterServiceContainer.CreateNew();
            // The id must be registered before the environment is resolved, because the
            // environment constructor injects it.
            ioc.RegisterInstance(instanceId);

            var env = ioc.GetInstance<IGuiAdapterEnvironment>();


            // The logger is set before the deadlock components are built, since they capture
            // env.Logger.
            env.Logger = ioc.GetInstance<IDtmLogger>();
            // Deadlock detection is wired in a cycle: the digger feeds callbacks to the detector,
            // the detector feeds the operation manager, and the manager is handed back to the
            // digger.
            var blockingActivitiesController = new DeadlockDigger
            {
                DtmComponentType = DtmLoggerInstanceType.Gui,
                InstanceId = instanceId.GlobalId
            };
            ioc.RegisterInstance(blockingActivitiesController);
            var signalExecutionController = new DeadlockDetector(env.Logger,
                                                                 blockingActivitiesController.PossibleDeadlockDetected,
                                                                 blockingActivitiesController.UpdateExecutionHistory);
            ioc.RegisterInstance(signalExecutionController);
            var DtmOperationManagercontroller = new DtmOperationManager(env.Logger, signalExecutionController);
            blockingActivitiesController.DtmOperationController = DtmOperationManagercontroller;
            env.AsyncOperation = DtmOperationManagercontroller;

            return env;
        }
        #endregion
        #region properties

        /// <summary>
        ///   Gets or sets message connector between FDT UI communication channel and GUI Adapter.
        /// </summary>        
        public IGuiMessageConnector GuiConnector { get; set; }

        /// <summary>
        ///   Gets or sets FDT function call document.
        /// </summary>
        public DtmFunctionCallDocument FunctionCallDocument { get; set; }

        /// <summary>
        ///   Gets or sets invokation ID string, which is passed from FDT interpreter to the hosted DTM UI. 
        ///   Invocation ID is needed when the GUI is smaller than the FDI transaction.
        /// </summary>
        public string InvokeId { get; set; }


        public Fdt.Dtm.DeviceTypeInfo ActiveDeviceTypeInfo { get; set; }

        #endregion
    }
}
