/*
 * Hosts one DeviceModel as a frame would: the class is itself the component passed to Initialize,
 * with its runtime information and function controller. It is also the UI messaging and frame that
 * functions opened through Open talk to. Requests from those functions go through
 * BeginSendMessages to the DTM's UserInterfaceConnector on a worker task, and events the DTM
 * raises through SendUiFunctionEvent come back to them as DtmSpecificEventOccured. The settings
 * and data folder come from a Dtm fixture it owns. Open requests and answered requests are kept in
 * locked lists that tests read as copies.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.UserInterface;
using Fdt.Dtm.Functions;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Frame.Ui;
using FrameHost.Frame;
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.FdiDtm.Common.Constants;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Tests;

namespace ZenbeFen.FdiDtm.UserInterface.Tests
{
    /// <summary>
    /// One instance of the DTM (011) behind its licence check, hosted as a frame hosts it, and the frame's side of its
    /// user interface functions: the Common Components' part that hands the UI functions the DTM's UI messaging (to the
    /// DTM's IUserInterfaceConnector) and passes the UI events the DTM sends through its function controller on to them.
    /// The data folder's catalog (a copy of the build's template) holds one HART device type; the DTM's test hooks
    /// (DtmTestEnvironment) hand each new DTM object a container with product settings made here (no signed
    /// ProductSettings.idtml), the GUI's test hook (GuiTestEnvironment) points the functions at the same data folder.
    /// The frame opens no windows: it records what a function asks it to open.
    /// </summary>
    internal sealed class DtmHost : IDtmComponent, IDtmRuntimeInformation, IDtmCustomSettings, IFunctionController, IDtmUiMessaging,
        IFrame, IFrameUi, IDisposable
    {
        /// <summary>
        /// Same values as the fixture's, so the host's HART device matches the catalog's device
        /// type.
        /// </summary>
        public const byte Manufacturer = Dtm.Manufacturer;
        public const byte DeviceTypeCode = Dtm.DeviceTypeCode;

        /// <summary>
        /// Built first, as a field initialiser, so the data folder, catalog and DTM hooks exist
        /// before the constructor body runs.
        /// </summary>
        private readonly Dtm _Dtm = new Dtm();
        /// <summary>
        /// Keyed by device type id; filled once in the constructor and read by GetDeviceType.
        /// </summary>
        private readonly Dictionary<Guid, ITypeConfiguration> _DeviceTypes = new Dictionary<Guid, ITypeConfiguration>();
        /// <summary>
        /// Written from the tasks behind BeginOpenDtmUi and read from the test thread, hence the
        /// lock on every access.
        /// </summary>
        private readonly List<UiFunction> _OpenRequests = new List<UiFunction>();
        /// <summary>
        /// Written from the BeginSendMessages worker task; only requests that reached message
        /// processing are added.
        /// </summary>
        private readonly List<DtmRequestMessage> _Requests = new List<DtmRequestMessage>();

        /// <summary>
        /// Everything the DTM reads while it initialises (logger, operation manager, channel,
        /// device types) is set up before DeviceModel.Initialize, which must stay last.
        /// </summary>
        public DtmHost()
        {
            // Header colours: settings a signed ProductSettings.idtml would carry, set here past their protected setter.
            typeof(IDtmLicenseV4).GetProperty(nameof(IDtmLicenseV4.DtmHeaderSettings))
                .SetValue(Settings, "#FFFFFF;#000000;#EEEEEE;#111111;#0078D7;#DDDDDD;#CCCCCC;#BBBBBB;#AAAAAA;false");
            // Points the UI functions' data path at the fixture's folder, the one the DTM uses
            // too.
            GuiTestEnvironment.GetDtmDataPath = component => DataPath;

            Logger = new ConsoleLogger { Level = 1 };
            DtmOperation = new DtmOperationManager(Logger, null, false);
            Channel = new ParentChannel(new HartDevice(Manufacturer, DeviceTypeCode, 1));
            // A separate DeviceModelConfiguration gives the device types; GetDeviceTypes works
            // without Initialize, as the type tests show.
            foreach (var deviceType in ((IDtmConfiguration)new DeviceModelConfiguration()).GetDeviceTypes(null))
            {
                _DeviceTypes[deviceType.Identity.Id] = (ITypeConfiguration)deviceType;
            }

            DeviceModel = new DeviceModel();
            // The host passes itself as the component, so the DTM reads its runtime information,
            // channel and functions through this object.
            DeviceModel.Initialize(this, DatasetState.New, null, null);
        }

        public string DataPath => _Dtm.DataPath;

        public string DtmRootPath => _Dtm.RootPath;

        public EddGuid DeviceType => _Dtm.DeviceType;

        public IDeviceModel DeviceModel { get; }

        /// <summary>The product settings the DTM objects get: every device type licensed, any host application, the header colours.</summary>
        public ProductSettings Settings => _Dtm.Settings;

        /// <summary>The DTM's own frame (message boxes, audit trail).</summary>
        public FrameApplication DtmFrame { get; } = new FrameApplication { Quiet = true };

        /// <summary>The functions the frame was asked to open by a user interface function.</summary>
        public IReadOnlyList<UiFunction> OpenRequests { get { lock (_OpenRequests) return _OpenRequests.ToList(); } }

        /// <summary>The requests of the user interface functions that the DTM has answered (registrations aside).</summary>
        public IReadOnlyList<DtmRequestMessage> Requests { get { lock (_Requests) return _Requests.ToList(); } }

        /// <summary>Stores a .NET UIP (version 1.0) of the device type as a package import does (parameterized SQL).</summary>
        public void AddUip(Guid uipId, string label)
        {
            // Opens the data folder's Core database, the one whose tables the three inserts below
            // fill.
            using (var connection = new SQLiteConnection(DatabaseConnectionStringProvider.GetConnectionString(false, true, Path.Combine(DataPath, "Core", DatabaseConstants.DatabaseName))))
            {
                connection.Open();
                // The order matters: the Uip row takes the id of the Assembly row inserted just
                // before it.
                foreach (var sql in new[]
                {
                    "INSERT INTO SupportedUip (idDeviceType, UipGuid, Name, Optional, Version) VALUES (1, @Guid, @Label, 0, '1.0')",
                    "INSERT INTO Assembly (AssemblyName, AssemblyFilePath) VALUES (@Label, @Label || '.dll')",
                    "INSERT INTO Uip (UipVersion, idRuntime, UipGuid, UipSystemLabel, UipStyle, idAssembly) VALUES ('1.0', 1, @Guid, @Label, 'Window', last_insert_rowid())",
                })
                {
                    using (var command = new SQLiteCommand(sql, connection))
                    {
                        // The GUID is stored upper-case in both tables, e.g. "1A2B…" rather than
                        // "1a2b…".
                        command.Parameters.AddWithValue("@Guid", uipId.ToString().ToUpperInvariant());
                        command.Parameters.AddWithValue("@Label", label);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>Opens a user interface function of the DTM as a frame does (its control is not created: WPF).</summary>
        public UserInterfaceFunction Open(int functionId, Guid invokeId)
        {
            var function = new UserInterfaceFunction();
            // The host is passed both as the UI messaging and as the frame; the empty action and
            // the true flag go in as they are.
            function.EndInit(function.BeginInit(DtmRootPath, functionId, string.Empty, new DeviceTypeInfo((Guid)DeviceType), this,
                UserInfo, this, () => { }, invokeId, true, null, null));
            return function;
        }

        public void Dispose()
        {
            // The DTM is released first, while the hooks and data folder it may still use exist;
            // the GUI hook is cleared next, then the fixture.
            DeviceModel.EndRelease(DeviceModel.BeginRelease(false, null, null, null));
            GuiTestEnvironment.Cleanup();
            _Dtm.Dispose();
        }

        #region The DTM's component (IDtmComponent, runtime information, function controller)

        public IDtmRuntimeInformation RuntimeInformation => this;
        public IDtmLogger Logger { get; }
        public IDtmOperationController DtmOperation { get; }
        public IDataset Dataset { get; } = new FrameHost.Frame.Dataset();
        public IFunctionController Functions => this;
        public IFrame FrameApplication => DtmFrame;
        public ParentChannel Channel { get; }
        public ICommunicationChannel ParentCommunicationChannel => Channel;

        /// <summary>
        /// A new tag for each host, so instances from different hosts do not share an id.
        /// </summary>
        public Guid DtmSystemTag { get; } = Guid.NewGuid();
        public IDtmCustomSettings CustomSettings => this;
        /// <summary>
        /// No init data: the environment's DtmInitData.Parse gets null from the custom settings.
        /// </summary>
        public string DtmInitData => null;
        public Guid ActiveDeviceType => (Guid)DeviceType;
        public UserInfo UserInfo { get; } = new UserInfo { Name = "engineer", Level = UserInfo.UserLevel.PlanningEngineer };
        public DtmApplicationState DtmState => DtmApplicationState.Running;
        /// <summary>
        /// Always offline; the host never starts communication.
        /// </summary>
        public OnlineState DtmOnlineState => OnlineState.Offline;

        public ITypeConfiguration GetDeviceType(Guid deviceTypeId)
        {
            // Returns null for an id that is not in the map.
            _DeviceTypes.TryGetValue(deviceTypeId, out var deviceType);
            return deviceType;
        }

        /// <summary>
        /// Ignored: the frame keeps no function list here.
        /// </summary>
        public void SetFunctions(FunctionInfo functionInfo)
        {
        }

        public void SendUiFunctionEvent(DtmEventMessage eventMessage)
        {
            // Each event is passed on as a one-element list; with no subscriber nothing happens.
            DtmSpecificEventOccured?.Invoke(new FdtList<DtmEventMessage> { eventMessage });
        }

        #endregion

        #region The DTM's UI messaging, as the frame hands it to the user interface functions

        /// <summary>
        /// A new, empty set of message types on each read.
        /// </summary>
        public DtmMessageTypes UiMessageTypes => new DtmMessageTypes();
        public event DtmUiEventOccuredEventHandler DtmSpecificEventOccured;
        public event TransactionStartedEventHandler TransactionStarted;
        public event TransactionCommittedEventHandler TransactionCommitted;
        public event TransactionClosedEventHandler TransactionClosed;

        /// <summary>(Un)registrations go to the connector's (Un)RegisterUserInterface, every other request to its message processing.</summary>
        public IAsyncResult BeginSendMessages(FdtList<DtmRequestMessage> requests, ProgressCallback<FdtList<DtmResponseMessage>> progress, AsyncCallback callback, object asyncState)
        {
            // Read here, outside the task, so the task keeps using the connector read at the call.
            var connector = DeviceModel.UserInterfaceConnector;
            // Runs the whole batch on a worker task; responses come back in request order.
            var task = Task.Factory.StartNew(_ =>
            {
                var responses = new FdtList<DtmResponseMessage>();
                foreach (var request in requests)
                {
                    switch (request)
                    {
                        case GuiFunctionRegistrationRequestMessage registration:
                            // Registrations go straight to the connector, are not recorded in
                            // Requests, and get an empty response.
                            connector.RegisterUserInterface(registration.FunctionId, registration.InvokeId);
                            responses.Add(new GuiFunctionRegistrationResponseMessage());
                            break;
                        case GuiFunctionUnregistrationRequestMessage unregistration:
                            connector.UnregisterUserInterface(unregistration.InvokeId);
                            responses.Add(new GuiFunctionUnregistrationResponseMessage());
                            break;
                        default:
                            // Any other request is processed alone, its responses appended, and
                            // only then recorded, so Requests lists answered requests.
                            responses.AddRange(connector.EndProcessMessages(connector.BeginProcessMessages(new[] { request }, null, null, null)));
                            lock (_Requests)
                            {
                                _Requests.Add(request);
                            }
                            break;
                    }
                }
                return responses;
            }, asyncState);
            // The caller's callback, if any, runs after the task ends and gets the task as its
            // IAsyncResult.
            task.ContinueWith(t => callback?.Invoke(t));
            return task;
        }

        public FdtList<DtmResponseMessage> EndSendMessages(IAsyncResult asyncResult)
        {
            // GetResult blocks and rethrows the task's own exception, not an AggregateException.
            return ((Task<FdtList<DtmResponseMessage>>)asyncResult).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Cancellation is not supported; the call does nothing.
        /// </summary>
        public void CancelSendMessages(IAsyncResult asyncResult)
        {
        }

        #endregion

        #region The frame of the user interface functions

        /// <summary>
        /// The DTM's frame serves as the audit trail.
        /// </summary>
        public IAuditTrail AuditTrail => DtmFrame;
        public IFrameUi FrameUi => this;
        /// <summary>
        /// None of these frame services is offered; callers get null.
        /// </summary>
        public IPhysicalTopology PhysicalTopology => null;
        public IProcessImageValidation ProcessImageValidation => null;
        public ITopology Topology => null;
        public ITrace Trace => null;
        public Version FdtVersion { get; } = new Version(2, 1);

        /// <summary>
        /// Nothing is opened: the function is recorded and an already-finished task is returned.
        /// </summary>
        public IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState)
        {
            lock (_OpenRequests)
            {
                _OpenRequests.Add(function);
            }
            var opened = Task.Factory.StartNew(_ => { }, asyncState);
            opened.ContinueWith(t => callback?.Invoke(t));
            return opened;
        }

        /// <summary>
        /// Wait only rethrows if the recording task failed.
        /// </summary>
        public void EndOpenDtmUi(IAsyncResult asyncResult) => ((Task)asyncResult).Wait();
        public IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState) => BeginOpenDtmUi(function, callback, asyncState);
        /// <summary>
        /// Modal opening records the function the same way and gives an empty FunctionResult.
        /// </summary>
        public FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult) { EndOpenDtmUi(asyncResult); return new FunctionResult(); }
        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            // Closing only completes a task; the recorded open request is not removed.
            var closed = Task.Factory.StartNew(_ => { }, asyncState);
            closed.ContinueWith(t => callback?.Invoke(t));
            return closed;
        }

        public void EndCloseDtmUi(IAsyncResult asyncResult) => ((Task)asyncResult).Wait();
        /// <summary>
        /// No progress window; callers get null.
        /// </summary>
        public IProgressUi ShowProgress(string message, Fdt.Frame.Ui.CancelEventHandler cancelCallback) => null;
        /// <summary>
        /// Message boxes go to the DTM's quiet frame, which records them without showing a window.
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText) => DtmFrame.ShowMessageBox(messageBoxText);
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption) => DtmFrame.ShowMessageBox(messageBoxText, caption);
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button) => DtmFrame.ShowMessageBox(messageBoxText, caption, button);
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => DtmFrame.ShowMessageBox(messageBoxText, caption, button, icon);
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult) => DtmFrame.ShowMessageBox(messageBoxText, caption, button, icon, defaultResult);

        #endregion
    }
}
