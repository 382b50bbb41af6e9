// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.Core.DtmMain: the FDT 2 DTM as its frame sees it
// (Fdt.Dtm.IDtm), hosting the DTM's device model (the class marked [DtmDeviceModel], e.g. 011's DeviceModel) and its
// configuration (the class implementing IDtmConfiguration in the same assembly). It gives the device model its component
// (runtime information, dataset, frame, parent channel, operation controller, function controller) and hands the
// frame the device model's services; it follows the DTM's connection through the parent channel for its online state.
// Written from its callers in the DTM adapter (001).
namespace Fdt.Dtm.CommonComponent.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Fdt.Communication;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Dtm.CommonComponent.Contract.Configuration;
    using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
    using Fdt.Dtm.CommonComponent.Core.Managers;
    using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
    using Fdt.Dtm.CommonComponent.Infrastructure.Logging;
    using Fdt.Dtm.DataAccess;
    using Fdt.Dtm.Functions;
    using Fdt.Dtm.IO;
    using Fdt.Dtm.Network;
    using Fdt.Frame;
    using Fdt.Frame.Storage;

    public class DtmMain : IDtm, IDtmComponent, IDtmRuntimeInformation, IDtmCustomSettings, IFunctions, IFunctionController
    {
        private readonly DtmLogger _Logger = new DtmLogger();
        private readonly DtmOperationManager _Operations;
        private readonly DtmUiMessagingAdapter _UiMessaging;
        private IDeviceModel _DeviceModel;
        private IDtmConfiguration _Configuration;
        private IFrame _Frame;
        private IDataset _Dataset;
        private bool _NewInstance;
        private ICommunicationChannel _ParentChannel;
        private DtmApplicationState _State = DtmApplicationState.Created;
        private FunctionInfo _FunctionInfo;

        public DtmMain()
        {
            _Operations = new DtmOperationManager(_Logger, null, false);
            _UiMessaging = new DtmUiMessagingAdapter(this);
        }

        // ---- IDtm: lifetime ----

        public Guid DtmSystemTag { get; private set; }

        public string DtmSystemGuiLabel { get; set; }

        public string DtmRootPath { get; private set; }

        public string DtmInitData { get; private set; }

        public UserInfo UserInfo { get; private set; }

        public Guid ActiveDeviceType { get; private set; }

        public event OnlineStateChangedEventHandler OnlineStateChanged;

        /// <summary>Takes the frame's settings and creates the DTM's configuration from the device model's assembly.</summary>
        public void Init(string dtmRootPath, string initData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame)
        {
            DtmRootPath = dtmRootPath;
            DtmInitData = initData;
            DtmSystemTag = dtmSystemTag;
            UserInfo = userInfo;
            _Frame = frame;
            var deviceModelType = FindDeviceModelType();
            _Configuration = (IDtmConfiguration)Activator.CreateInstance(FindType(deviceModelType.Assembly.GetTypes(), typeof(IDtmConfiguration)));
            _Configuration.Initialize(dtmRootPath, this, _Logger);
            _DeviceModel = (IDeviceModel)Activator.CreateInstance(deviceModelType);
        }

        public void InitData(Guid deviceTypeId, IDataset dataset)
        {
            SetData(deviceTypeId, dataset, true);
        }

        public void LoadData(Guid deviceTypeId, IDataset dataset)
        {
            SetData(deviceTypeId, dataset, false);
        }

        /// <summary>Initializes the device model with this component and the state of its dataset.</summary>
        public IAsyncResult BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return Start(nameof(BeginConfiguration), context =>
            {
                DeviceModel.Initialize(this, _NewInstance ? DatasetState.New : DatasetState.AllDataLoaded, null, progress);
                _State = DtmApplicationState.Initialized;
            }, callback, asyncState);
        }

        public void EndConfiguration(IAsyncResult asyncResult)
        {
            Infrastructure.DtmOperations.DtmOperation.End(asyncResult);
        }

        public void Run()
        {
            _State = DtmApplicationState.Running;
        }

        public IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            _State = DtmApplicationState.Released;
            return DeviceModel.BeginRelease(deleteInstance, progress, callback, asyncState);
        }

        public void EndRelease(IAsyncResult asyncResult)
        {
            DeviceModel.EndRelease(asyncResult);
        }

        // ---- IDtm: communication ----

        /// <summary>
        /// The DTM communicates through the parent's channel from now on, connecting as the mode says. It gets the channel
        /// through <see cref="ParentChannel"/>, which follows its connect, disconnect and abort for the online state.
        /// </summary>
        public void EnableCommunication(ICommunicationChannel parentCommunicationChannel, ConnectMode connectMode)
        {
            _ParentChannel = new ParentChannel(this, parentCommunicationChannel);
            DeviceModel.CommunicationController.StartCommunication(connectMode);
        }

        public void DisableCommunication()
        {
            _ParentChannel = null;
        }

        public IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return DeviceModel.CommunicationController.BeginStopCommunication(progress, callback, asyncState);
        }

        public void EndStopCommunication(IAsyncResult asyncResult)
        {
            DeviceModel.CommunicationController.EndStopCommunication(asyncResult);
        }

        // ---- IDtm: the device model's services ----

        public IFunctions Functions => this;

        public IReporting Reporting => DeviceModel.Reporting;

        public IOnlineOperation OnlineOperations => DeviceModel.OnlineOperations;

        public IInstanceData InstanceData => DeviceModel.InstanceData;

        public IDeviceData DeviceData => DeviceModel.DeviceData;

        public INetworkData NetworkData => DeviceModel.NetworkData;

        public IProcessData ProcessData => DeviceModel.ProcessData;

        public IDtmUiMessaging DtmUiMessaging => _UiMessaging;

        // ---- IFunctions / IFunctionController: the device model publishes its functions, the frame reads them ----

        public FunctionInfo FunctionInfo => _FunctionInfo;

        public event FunctionsChangedEventHandler FunctionsChanged;

        public void SetFunctions(FunctionInfo functionInfo)
        {
            _FunctionInfo = functionInfo;
            FunctionsChanged?.Invoke(DtmSystemTag, functionInfo);
        }

        public void SendUiFunctionEvent(DtmEventMessage eventMessage)
        {
            _UiMessaging.RaiseEvent(eventMessage);
        }

        // ---- IDtmComponent / IDtmRuntimeInformation: what the device model gets ----

        public IDtmRuntimeInformation RuntimeInformation => this;

        public IDtmLogger Logger => _Logger;

        public IDtmOperationController DtmOperation => _Operations;

        public IDataset Dataset => _Dataset;

        IFunctionController IDtmComponent.Functions => this;

        public IFrame FrameApplication => _Frame;

        public ICommunicationChannel ParentCommunicationChannel => _ParentChannel;

        public IDtmCustomSettings CustomSettings => this;

        public DtmApplicationState DtmState => _State;

        public OnlineState DtmOnlineState { get; private set; } = OnlineState.Offline;

        /// <summary>Sets the online state and tells the frame.</summary>
        private void ChangeOnlineState(OnlineState onlineState)
        {
            DtmOnlineState = onlineState;
            OnlineStateChanged?.Invoke(DtmSystemTag, onlineState, null);
        }

        public ITypeConfiguration GetDeviceType(Guid deviceTypeId)
        {
            return _Configuration?.GetDeviceType(deviceTypeId) as ITypeConfiguration;
        }

        private IDeviceModel DeviceModel => _DeviceModel ?? throw new FdtInvalidStateException("The DTM is not initialized (Init was not called)");

        private void SetData(Guid deviceTypeId, IDataset dataset, bool newInstance)
        {
            ActiveDeviceType = deviceTypeId;
            _Dataset = dataset;
            _NewInstance = newInstance;
        }

        private DtmOperation Start(string name, Action<DtmOperationContext> action, AsyncCallback callback, object asyncState)
        {
            var operation = new DtmOperation(nameof(DtmMain) + "." + name, action, callback, asyncState);
            _Operations.Start(operation, DtmOperationExecutionType.Synchronous);
            return operation;
        }

        /// <summary>The device model class of the DTM among the loaded assemblies (marked [DtmDeviceModel]).</summary>
        private static Type FindDeviceModelType()
        {
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic)
                .SelectMany(SafeTypes)
                .Where(type => type.IsDefined(typeof(DtmDeviceModelAttribute), false));
            return FindType(types, typeof(IDeviceModel));
        }

        private static Type FindType(IEnumerable<Type> types, Type service)
        {
            return types.FirstOrDefault(type => service.IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                   ?? throw new FdtConfigurationErrorException("No " + service.Name + " of the DTM is loaded");
        }

        private static IEnumerable<Type> SafeTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(type => type != null);
            }
        }

        /// <summary>
        /// The parent's channel as the DTM gets it: a finished connect puts the DTM online (monitoring started), a finished
        /// disconnect or the parent's abort of the connection puts it offline; everything else goes to the parent's channel.
        /// </summary>
        private sealed class ParentChannel : ICommunicationChannel, ICommunication
        {
            private readonly DtmMain _Main;
            private readonly ICommunicationChannel _Channel;

            public ParentChannel(DtmMain main, ICommunicationChannel channel)
            {
                _Main = main;
                _Channel = channel;
            }

            public ICommunication Communication => this;

            public ISubscription Subscription => _Channel.Subscription;

            public IScanning Scanning => _Channel.Scanning;

            public FdtList<BusCategory> SupportedProtocols => _Channel.SupportedProtocols;

            public bool UseSequentialCommunication
            {
                get => _Channel.UseSequentialCommunication;
                set => _Channel.UseSequentialCommunication = value;
            }

            public IAsyncResult BeginConnect(ConnectRequest request, AbortCallback abortCallback, ProgressCallback progress, AsyncCallback callback, object asyncState)
            {
                return _Channel.Communication.BeginConnect(request, abortMessage =>
                {
                    _Main.ChangeOnlineState(OnlineState.Offline);
                    abortCallback?.Invoke(abortMessage);
                }, progress, callback, asyncState);
            }

            public void CancelConnect(IAsyncResult asyncResult)
            {
                _Channel.Communication.CancelConnect(asyncResult);
            }

            public ConnectResponse EndConnect(IAsyncResult asyncResult)
            {
                var response = _Channel.Communication.EndConnect(asyncResult);
                _Main.ChangeOnlineState(OnlineState.OnlineMonitoringStarted);
                return response;
            }

            public IAsyncResult BeginCommunicationRequest(FdtList<TransactionRequest> request, Guid communicationReference, ProgressCallback<FdtList<TransactionResponse>> progress, AsyncCallback callback, object asyncState)
            {
                return _Channel.Communication.BeginCommunicationRequest(request, communicationReference, progress, callback, asyncState);
            }

            public void CancelCommunicationRequest(IAsyncResult asyncResult)
            {
                _Channel.Communication.CancelCommunicationRequest(asyncResult);
            }

            public FdtList<TransactionResponse> EndCommunicationRequest(IAsyncResult asyncResult)
            {
                return _Channel.Communication.EndCommunicationRequest(asyncResult);
            }

            public IAsyncResult BeginDisconnect(DisconnectRequest request, ProgressCallback progress, AsyncCallback callback, object asyncState)
            {
                return _Channel.Communication.BeginDisconnect(request, progress, callback, asyncState);
            }

            public DisconnectResponse EndDisconnect(IAsyncResult asyncResult)
            {
                var response = _Channel.Communication.EndDisconnect(asyncResult);
                _Main.ChangeOnlineState(OnlineState.Offline);
                return response;
            }

            public void SetDeviceTypeCheckResult(DeviceTypeCheckResult deviceTypeCheckResult)
            {
                _Channel.Communication.SetDeviceTypeCheckResult(deviceTypeCheckResult);
            }
        }

        /// <summary>The DTM's user interface messaging: the frame's messages go to the device model's connector.</summary>
        private sealed class DtmUiMessagingAdapter : IDtmUiMessaging
        {
            private readonly DtmMain _Main;

            public DtmUiMessagingAdapter(DtmMain main)
            {
                _Main = main;
            }

            public DtmMessageTypes UiMessageTypes => new DtmMessageTypes();

            public event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;

            /// <summary>The user interfaces learn of the transactions on the DTM's dataset.</summary>
            public event TransactionStartedEventHandler TransactionStarted
            {
                add { if (_Main._Dataset != null) _Main._Dataset.TransactionStarted += value; }
                remove { if (_Main._Dataset != null) _Main._Dataset.TransactionStarted -= value; }
            }

            public event TransactionCommittedEventHandler TransactionCommitted
            {
                add { if (_Main._Dataset != null) _Main._Dataset.TransactionCommitted += value; }
                remove { if (_Main._Dataset != null) _Main._Dataset.TransactionCommitted -= value; }
            }

            public event TransactionClosedEventHandler TransactionClosed
            {
                add { if (_Main._Dataset != null) _Main._Dataset.TransactionClosed += value; }
                remove { if (_Main._Dataset != null) _Main._Dataset.TransactionClosed -= value; }
            }

            /// <summary>
            /// A user interface function's (un)registration goes to the connector's (Un)RegisterUserInterface and is
            /// answered here; other messages are processed by the connector.
            /// </summary>
            public IAsyncResult BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState)
            {
                if (requests.Count > 0 && requests.All(request => request is Contract.UserInterface.Messages.GuiFunctionRegistrationRequestMessage
                                                                  || request is Contract.UserInterface.Messages.GuiFunctionUnregistrationRequestMessage))
                {
                    var registered = new System.Threading.Tasks.TaskCompletionSource<FdtList<DtmResponseMessage>>(asyncState);
                    try
                    {
                        var responses = new FdtList<DtmResponseMessage>();
                        foreach (var request in requests)
                        {
                            if (request is Contract.UserInterface.Messages.GuiFunctionRegistrationRequestMessage registration)
                            {
                                _Main.DeviceModel.UserInterfaceConnector.RegisterUserInterface(registration.FunctionId, registration.InvokeId);
                                responses.Add(new Contract.UserInterface.Messages.GuiFunctionRegistrationResponseMessage());
                            }
                            else
                            {
                                _Main.DeviceModel.UserInterfaceConnector.UnregisterUserInterface(((Contract.UserInterface.Messages.GuiFunctionUnregistrationRequestMessage)request).InvokeId);
                                responses.Add(new Contract.UserInterface.Messages.GuiFunctionUnregistrationResponseMessage());
                            }
                        }
                        registered.SetResult(responses);
                    }
                    catch (Exception exception)
                    {
                        registered.SetException(exception);
                    }
                    callback?.Invoke(registered.Task);
                    return registered.Task;
                }

                return _Main.DeviceModel.UserInterfaceConnector.BeginProcessMessages(requests, progress, callback, asyncState);
            }

            public FdtList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult)
            {
                if (asyncResult is System.Threading.Tasks.Task<FdtList<DtmResponseMessage>> registered)
                {
                    return registered.GetAwaiter().GetResult();
                }

                return new FdtList<DtmResponseMessage>(_Main.DeviceModel.UserInterfaceConnector.EndProcessMessages(asyncResult));
            }

            public void CancelSendMessages(IAsyncResult asyncResult)
            {
                _Main.DeviceModel.UserInterfaceConnector.CancelProcessMessages(asyncResult);
            }

            internal void RaiseEvent(DtmEventMessage eventMessage)
            {
                DtmSpecificEventOccured?.Invoke(new FdtList<DtmEventMessage>(eventMessage));
            }
        }
    }
}
