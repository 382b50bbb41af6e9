/*
 * Serves as the device model the FDT frame talks to, and itself holds no logic beyond delegation.
 * The constructor builds a per-instance environment, then resolves a DeviceModelManager and ten
 * facade objects from that environment's container. Lifecycle calls (initialize, release, deadlock
 * notice) are forwarded to the manager, and the frame's progress callbacks are wrapped in a
 * ProgressConnector on the way. Facade properties return the resolved objects, process data is
 * gated on the active protocol, unsupported feature properties return null, and role-access calls
 * log an error and throw.
 */
using System;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.DeviceModelManagement;
using Fdt;
using Fdt.Datatypes;
using Fdt.Dtm;
using Fdt.Dtm.AccessControl;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.Topology;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Exceptions;
using Fdt.Frame;
using Fdt.ProcessImage;

namespace ZenbeFen.FdiDtm
{
    [DtmDeviceModel]
    public sealed class DeviceModel : IDeviceModel
    {
        /// <summary>
        /// Facade fields are set once in the constructor and returned as-is by the matching
        /// interface properties, so each property read yields the same object.
        /// </summary>
        private readonly IUserInterfaceConnector _UserInterfaceConnector;
        private readonly IOnlineOperation _OnlineOperation;
        private readonly INetworkData _NetworkData;
        private readonly IInstanceData _InstanceData;
        private readonly IReporting _Reporting;
        private readonly IHardwareInformation _HardwareInformation;
        private readonly IDeviceData _DeviceData;
        private readonly IPorts _Ports;
        private readonly ICommunicationController _CommunicationController;
        /// <summary>
        /// The manager carries the lifecycle work and supplies the Env (instance id, active device
        /// type) and Logger used by the other members.
        /// </summary>
        private readonly DeviceModelManager _DeviceModelManager;

        /// <summary>
        /// Resolved like the other facades, but the ProcessData property hands it out only under
        /// the protocol check.
        /// </summary>
        private readonly IProcessData _ProcessData;

        public DeviceModel()
        {
            // The environment is created for this instance first because every later resolution
            // goes through its IoC container.
            IDtmEnvironment dtmEnvironment = DtmEnvironment.NewInstance(this);
            _DeviceModelManager = dtmEnvironment.IoC.GetInstance<DeviceModelManager>();

            // Initialize facades.
            _UserInterfaceConnector = dtmEnvironment.IoC.GetInstance<IUserInterfaceConnector>("LazyProxy");
            // Every facade is requested under the same "LazyProxy" name, so this key must match
            // how the container registers these interfaces.
            _OnlineOperation = dtmEnvironment.IoC.GetInstance<IOnlineOperation>("LazyProxy");
            _NetworkData = dtmEnvironment.IoC.GetInstance<INetworkData>("LazyProxy");
            _InstanceData = dtmEnvironment.IoC.GetInstance<IInstanceData>("LazyProxy");
            _Reporting = dtmEnvironment.IoC.GetInstance<IReporting>("LazyProxy");
            _HardwareInformation = dtmEnvironment.IoC.GetInstance<IHardwareInformation>("LazyProxy");
            _DeviceData = dtmEnvironment.IoC.GetInstance<IDeviceData>("LazyProxy");
            _Ports = dtmEnvironment.IoC.GetInstance<IPorts>("LazyProxy");
            _CommunicationController = dtmEnvironment.IoC.GetInstance<ICommunicationController>("LazyProxy");
            _ProcessData = dtmEnvironment.IoC.GetInstance<IProcessData>("LazyProxy");
        }

        void IDeviceModel.Initialize(IDtmComponent dtmComponent, DatasetState datasetState,
            FdtList<ChangedTopologyNodes> newChildTopology, ProgressCallback progressCallback)
        {
            // The instance id is read from the manager's Env, which exists since construction, so
            // it can be logged before the manager's own Initialize runs.
            dtmComponent.Logger.LogInfo(this, "Initialized -> DtmInstanceId[{0}]", _DeviceModelManager.Env.InstanceId);
            // The frame's progress callback is wrapped with a null state, as initialization has no
            // async state to pass back.
            _DeviceModelManager.Initialize(dtmComponent, datasetState, new ProgressConnector(progressCallback, null));
        }

        IAsyncResult IDeviceModel.BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            // asyncState goes to both the progress wrapper and the manager, so progress reports
            // and completion carry the same state object.
            return _DeviceModelManager.BeginRelease(new ProgressConnector(progress, asyncState), callback, asyncState);
        }

        void IDeviceModel.EndRelease(IAsyncResult asyncResult)
        {
            // Must get the IAsyncResult returned by BeginRelease; the manager completes the
            // release it started.
            _DeviceModelManager.EndRelease(asyncResult);
        }

        IDeviceModelRoleAccess IDeviceModel.CreateDeviceModelRoleAccess(Guid roleId)
        {
            // The error is logged before the throw so the refused call is recorded even if the
            // frame swallows the exception; the two close-role members below behave the same way.
            _DeviceModelManager.Logger.LogError(this, $"The {nameof(IDeviceModel)}.{nameof(IDeviceModel.CreateDeviceModelRoleAccess)} is not implemented as the DTM doesn't provide any Roles.");
            throw new NotImplementedException();
        }

        IAsyncResult IDeviceModel.BeginCloseDeviceModelRoleAccess(Guid roleId, AsyncCallback callback, object asyncState)
        {
            _DeviceModelManager.Logger.LogError(this, $"The {nameof(IDeviceModel)}.{nameof(IDeviceModel.BeginCloseDeviceModelRoleAccess)} is not implemented as the DTM doesn't provide any Roles.");
            throw new NotImplementedException();
        }

        void IDeviceModel.EndCloseDeviceModelRoleAccess(IAsyncResult asyncResult)
        {
            _DeviceModelManager.Logger.LogError(this, $"The {nameof(IDeviceModel)}.{nameof(IDeviceModel.EndCloseDeviceModelRoleAccess)} is not implemented as the DTM doesn't provide any Roles.");
            throw new NotImplementedException();
        }

        void IDeviceModel.PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation)
        {
            // The frame's deadlock diagnostics are passed on unchanged to the manager.
            _DeviceModelManager.PossibleDeadlockDetected(diagnosticInformation);
        }

        IUserInterfaceConnector IDeviceModel.UserInterfaceConnector => _UserInterfaceConnector;

        IOnlineOperation IDeviceModel.OnlineOperations => _OnlineOperation;

        INetworkData IDeviceModel.NetworkData => _NetworkData;

        IInstanceData IDeviceModel.InstanceData => _InstanceData;

        IReporting IDeviceModel.Reporting => _Reporting;

        IHardwareInformation IDeviceModel.HardwareInformation => _HardwareInformation;

        IDeviceData IDeviceModel.DeviceData => _DeviceData;

        IPorts IDeviceModel.Ports => _Ports;

        ICommunicationController IDeviceModel.CommunicationController => _CommunicationController;

        /// <summary>
        /// This and the following null-returning properties tell the frame the feature is not
        /// offered; any caller must handle null rather than expect an object.
        /// </summary>
        ChildCommunicationChannel IDeviceModel.ChildCommunicationChannel => null;

        IChildDtmEvents IDeviceModel.ChildDtmEvents => null;

        ICommandFunction IDeviceModel.CommandFunction => null;

        IComparison IDeviceModel.Comparison => null;

        IDeviceCustomConfiguration IDeviceModel.DeviceCustomConfiguration => null;

        IDtmMessageConnector IDeviceModel.DtmMessageConnector => null;

        IInstanceCustomConfiguration IDeviceModel.InstanceCustomConfiguration => null;

        INetworkInfoValidation IDeviceModel.NetworkInfoValidation => null;
        /// <summary>
        /// Process data is offered only while the active device type uses PROFIBUS; for any other
        /// protocol the frame gets null. The check runs on every read, so the answer follows a
        /// change of the active device type.
        /// </summary>
        IProcessData IDeviceModel.ProcessData => _DeviceModelManager.Env.ActiveDeviceType.Protocol == CommunicationProtocol.Profibus ? _ProcessData : null;

        IProcessImage IDeviceModel.ProcessImage => null;
    }
}
