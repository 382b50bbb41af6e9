/*
 * Routes each host signal to the manager that handles it. The constructor wraps every manager
 * owned by the given LifetimeManager in a type proxy, then fills a table that maps each signal to
 * a delegate calling the right proxy method. Execute looks the incoming signal up in that table,
 * hands the call's parameter array to the delegate, and stores the delegate's result on the
 * pending operation. The proxies do all unpacking of the untyped parameters, so this class never
 * inspects them.
 */
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement.SignalProxy;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types.Interfaces;
using ZenbeFen.DtmAdapter.Managers.LifetimeManagement;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using System;
using System.Collections.Generic;
using Fdt100Data = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals;
using HSignals = ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.DTMStateMachine.Signals.HostSignal;

namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement
{
    /// <summary>
    /// The table is built once in the constructor and afterwards only read, in Execute.
    /// </summary>
    internal class SignalToManagerSplitter : ISignalConnector
    {
        #region Private data
        /// <summary>
        /// One proxy per manager; each is created once and shared by every table entry that targets
        /// that manager.
        /// </summary>
        private readonly LifetimeManagerTypeProxy _LifetimeManager;
        private readonly CommunicationManagerTypeProxy _CommunicationManager;
        private readonly FunctionManagerTypeProxy _FunctionManager;
        private readonly CatalogManagerTypeProxy _CatalogManager;
        private readonly ParameterManagerTypeProxy _ParameterManager;
        private readonly DocumentationManagerTypeProxy _DocumentationManager;
        private readonly ChannelManagerTypeProxy _ChannelManager;

        /// <summary>
        /// Keyed by signal; Dictionary.Add throws ArgumentException on a duplicate key, so each
        /// signal maps to exactly one handler and registering one twice fails during construction.
        /// </summary>
        private readonly Dictionary<HSignals, Func<object[], object>> _Calls;
        #endregion Private data

        #region Public methods
        public SignalToManagerSplitter(LifetimeManager lifetimeManager)
        {
            // The other managers are taken from properties of the LifetimeManager passed in, so
            // every proxy reaches its manager through that one object.
            _LifetimeManager = new LifetimeManagerTypeProxy(lifetimeManager);
            _CommunicationManager = new CommunicationManagerTypeProxy(lifetimeManager.CommunicationManager);
            _FunctionManager = new FunctionManagerTypeProxy(lifetimeManager.FunctionManager);
            _CatalogManager = new CatalogManagerTypeProxy(lifetimeManager.CatalogManager);
            _ParameterManager = new ParameterManagerTypeProxy(lifetimeManager.ParameterManager);
            _DocumentationManager = new DocumentationManagerTypeProxy(lifetimeManager.DocumentationManager);
            _ChannelManager = new ChannelManagerTypeProxy(lifetimeManager.ChannelManager);

            // The dictionary must exist before InitializeCalls runs, since that method only adds
            // to it.
            _Calls = new Dictionary<HSignals, Func<object[], object>>();

            InitializeCalls();
        }

        /// <summary>
        /// Registers 40 signal handlers, and each lambda reads its proxy field when invoked, not
        /// when added. Signals are grouped by the manager that serves them: IDtm lifetime calls go
        /// to the lifetime proxy, IDtmOnlineParameter calls and communication events go to the
        /// communication proxy, and IFdtEvents go to the parameter proxy. The two InitNew signals
        /// differ: IDtm.InitNew calls InitNew, while IPersistXXX.InitNew calls
        /// PersistStreamInitNew.
        /// </summary>
        private void InitializeCalls()
        {
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.InitNew.Request, parameters => _LifetimeManager.InitNew(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.Environment.Request, parameters => _LifetimeManager.Environment(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.Config.Request, parameters => _LifetimeManager.Config(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.PrivateDialogEnabled.Request, parameters => _LifetimeManager.PrivateDialogEnabled(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.SetLanguage.Request, parameters => _LifetimeManager.SetLanguage(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.PrepareToDelete.Request, parameters => _LifetimeManager.PrepareToDelete(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.PrepareToRelease.Request, parameters => _LifetimeManager.PrepareToRelease(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.SetCommunication.Request, parameters => _CommunicationManager.SetCommunication(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.PrepareToReleaseCommunication.Request, parameters => _CommunicationManager.PrepareToReleaseCommunication(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.ReleaseCommunication.Request, parameters => _CommunicationManager.ReleaseCommunication(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.GetFunctions.Request, parameters => _FunctionManager.GetFunctions(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm.InvokeFunctionRequest.Request, parameters => _FunctionManager.InvokeFunctionRequest(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm2.Environment2.Request, parameters => _LifetimeManager.Environment2(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtm2.SetSystemGuiLabel.Request, parameters => _LifetimeManager.SetSystemGuiLabel(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmActiveXInformation.GetActiveXGuid.Request, parameters => _FunctionManager.GetActiveXGuid(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmActiveXInformation.GetActiveXProgId.Request, parameters => _FunctionManager.GetActiveXProgId(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IPersistXXX.InitNew.Request, parameters => _LifetimeManager.PersistStreamInitNew(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IPersistXXX.Load.Request, parameters => _LifetimeManager.Load(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IPersistXXX.Save.Request, parameters => _LifetimeManager.Save(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IPersistXXX.GetSizeMax.Request, parameters => _LifetimeManager.GetSizeMax(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmInformation.GetInformation.Request, parameters => _CatalogManager.GetInformation(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmInformation2.GetDeviceIdentificationInformation.Request, parameters => _CatalogManager.GetDeviceIdentificationInformation(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmDocumentation.GetDocumentation.Request, parameters => _DocumentationManager.GetDocumentation(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmParameter.Incoming.GetParameters.Request, parameters => _ParameterManager.GetParameters(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmParameter.Incoming.SetParameters.Request, parameters => _ParameterManager.SetParameters(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmOnlineParameter.CancelAction.Request, parameters => _CommunicationManager.CancelAction(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmOnlineParameter.DownloadRequest.Request, parameters => _CommunicationManager.DownloadRequest(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmOnlineParameter.UploadRequest.Request, parameters => _CommunicationManager.UploadRequest(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IFdtEvents.OnChildParameterChanged.Request, parameters => _ParameterManager.OnChildParameterChanged(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IFdtEvents.OnLockDataSet.Request, parameters => _ParameterManager.OnLockDataSet(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IFdtEvents.OnParameterChanged.Request, parameters => _ParameterManager.OnParameterChanged(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IFdtEvents.OnUnlockDataSet.Request, parameters => _ParameterManager.OnUnlockDataSet(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IFdtCommunicationEvents.Incoming.OnAbort.Request, parameters => _CommunicationManager.OnAbort(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IFdtCommunicationEvents.Incoming.OnConnectResponse.Request, parameters => _CommunicationManager.OnConnectResponse(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IFdtCommunicationEvents.Incoming.OnDisconnectResponse.Request, parameters => _CommunicationManager.OnDisconnectResponse(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IFdtCommunicationEvents.Incoming.OnTransactionResponse.Request, parameters => _CommunicationManager.OnTransactionResponse(parameters));
            // GetGuiConnector is an internal signal rather than an FDT interface call, yet it is
            // dispatched through the same table to the lifetime proxy.
            _Calls.Add(Fdt100Data.InternalSignals.GetGuiConnector.Incoming.GetGuiConnector.Request, parameters => _LifetimeManager.GetGuiConnector(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IDtmChannel.Incoming.GetChannels.Request, parameters => _ChannelManager.GetChannels(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IFdtChannel.Incoming.GetChannelParameters.Request, parameters => _ChannelManager.GetChannelParameters(parameters));
            _Calls.Add(Fdt100Data.FDTSignals.IFdtChannel.Incoming.SetChannelParameters.Request, parameters => _ChannelManager.SetChannelParameters(parameters));
        }

        /// <summary>
        /// Handles one call from start to finish. For example, a GetChannelParameters request
        /// signal selects the channel proxy's GetChannelParameters, which reads the Request from
        /// parameters[0], calls the ChannelManager and returns a Response, and that Response
        /// becomes the operation's result.
        /// </summary>
        public void Execute(ManualDtmOperation<object> callIdentifier,
                            CallRuntimeInformation callRuntimeInformation)
        {
            // The indexer throws KeyNotFoundException for a signal not registered in
            // InitializeCalls, so SetResult is never called for it.
            var requestMethod = _Calls[callRuntimeInformation.DTMStateMachineSignal];

            // The array is passed on as is; its layout is defined by the proxy method the signal
            // selects.
            var requestParameters = callRuntimeInformation.DestinationMethodParameters;
            // Any exception from the handler propagates out of Execute before SetResult runs.
            var returnValue = requestMethod(requestParameters);

            // Event handlers return null, so the operation result is null for them.
            callIdentifier.SetResult(returnValue);
        }
        #endregion Public methods
    }
}
