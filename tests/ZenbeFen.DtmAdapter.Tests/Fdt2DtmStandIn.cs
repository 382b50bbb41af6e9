/*
 * Implements the FDT 2 DTM interfaces for the adapter tests. Every sub-interface accessor returns
 * this same object, and the calls the adapter makes are kept in public properties that the tests
 * assert on: root path, init data, device type, configuration and running state, release and
 * upload counts, and the channel. Supported Begin methods finish at once through Done, so the
 * matching End method can follow straight away. Connect and disconnect go through the channel
 * stored by EnableCommunication and then raise OnlineStateChanged. Many other members throw
 * NotSupportedException, and most events drop their handlers.
 */
using System;
using System.Threading;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Dtm.Reporting;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Hart;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>
/// Test stand-in for the FDT 2 DTM that the adapter is the frame of (in the product: 011's DTM hosted by the Common
/// Components' DtmMain, which stays behind the licence check). It keeps what the adapter hands it and answers from
/// fixed test data: HART as active protocol with polling address 3, two UI functions, one report type and its report.
/// </summary>
internal sealed class Fdt2DtmStandIn : Fdt.Dtm.IDtm, INetworkData, IProcessData, IFunctions, IReporting, IInstanceData, IDeviceData, IOnlineOperation
{
    /// <summary>
    /// Set by Init, InitData or LoadData, EndConfiguration and Run. Tests read them to see what the
    /// adapter passed and what state it left the DTM in.
    /// </summary>
    public string InitializedWithRootPath { get; private set; }
    public string InitializedWithInitData { get; private set; }
    /// <summary>
    /// Counts EndRelease calls, not BeginRelease ones, so a release only counts once the adapter
    /// has ended it.
    /// </summary>
    public int Releases { get; private set; }
    public Guid InitializedDeviceType { get; private set; }
    public bool Configured { get; private set; }
    public bool Running { get; private set; }

    /// <summary>
    /// Settable so the adapter can replace the active protocol list. It starts with HART as the
    /// device bus category, which the Config test reads back.
    /// </summary>
    public FdtList<BusCategory> ActiveProtocols { get; set; } = new FdtList<BusCategory>(HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Device));

    /// <summary>The device's address: HART polling address 3 until the frame sets another.</summary>
    public AddressInfo Address { get; private set; } = new AddressInfo(HartBasicInfo.ProtocolId)
    {
        DeviceAddresses = new FdtList<DeviceAddress>(new DeviceAddress<HartDeviceAddress>(1, new HartDeviceAddress(3, "TT", "TT101"))),
    };

    /// <summary>
    /// The functions test in RunningDtmTests expects function 1, which carries the Configuration
    /// application id, to appear as a standard function and function 2 as a plain one.
    /// </summary>
    public FunctionInfo FunctionInfo { get; } = new FunctionInfo
    {
        FunctionItems = new FdtList<FunctionItem>(
            new UiFunction(1, "Configuration", true, false) { ApplicationId = Fdt.ApplicationId.Configuration },
            new UiFunction(2, "Diagnosis", false, false)),
    };

    /// <summary>
    /// A single report type with id 1. BeginGenerateReport writes a file for whatever id it
    /// receives.
    /// </summary>
    public ReportInfo Reports { get; } = new ReportInfo { ReportTypes = new FdtList<ReportTypeInfo>(new ReportTypeInfo(1, "Configuration report")) };

    /// <summary>
    /// Guid.Empty is the system tag passed in every FunctionsChanged and OnlineStateChanged event
    /// raised here.
    /// </summary>
    public Guid DtmSystemTag => Guid.Empty;
    public string DtmSystemGuiLabel { get; set; }
    /// <summary>
    /// Each accessor returns this object, so every call, whichever interface it arrives through,
    /// updates the same recorded state.
    /// </summary>
    public IFunctions Functions => this;
    public IReporting Reporting => this;
    public IInstanceData InstanceData => this;
    public IDeviceData DeviceData => this;
    public INetworkData NetworkData => this;
    public IProcessData ProcessData => this;
    public IOnlineOperation OnlineOperations => this;
    public int Uploads { get; private set; }
    /// <summary>
    /// No UI messaging object is offered, and the modification states below are fixed.
    /// </summary>
    public IDtmUiMessaging DtmUiMessaging => null;
    public ModificationInDtm ModifiedInDtm => ModificationInDtm.AllDataLoaded;
    public ModificationInDevice ModifiedInDevice => ModificationInDevice.NoModificationInDevice;

    /// <summary>
    /// Only the root path and init data are kept; the system tag, user and frame are ignored. The
    /// language test reads InitializedWithInitData after a restart to see the new language.
    /// </summary>
    public void Init(string dtmRootPath, string initData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame)
    {
        InitializedWithRootPath = dtmRootPath;
        InitializedWithInitData = initData;
    }

    /// <summary>
    /// InitData and LoadData both record the device type, so this property does not tell a new
    /// instance from a loaded one.
    /// </summary>
    public void InitData(Guid deviceTypeId, IDataset dataset) => InitializedDeviceType = deviceTypeId;
    public void LoadData(Guid deviceTypeId, IDataset dataset) => InitializedDeviceType = deviceTypeId;
    /// <summary>
    /// Configuration completes at once. EndConfiguration then sets Configured, which nothing here
    /// clears again.
    /// </summary>
    public IAsyncResult BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState) => Done(callback, asyncState);
    public void EndConfiguration(IAsyncResult asyncResult) => Configured = true;
    public void Run() => Running = true;
    /// <summary>
    /// The deleteInstance flag is ignored. EndRelease clears Running and counts the release.
    /// </summary>
    public IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState) => Done(callback, asyncState);
    public void EndRelease(IAsyncResult asyncResult)
    {
        Running = false;
        Releases++;
    }

    /// <summary>
    /// The same address is returned for any protocol id. SetAddressInfo replaces the whole object,
    /// so the SetParameters test reads the new short address from it.
    /// </summary>
    public AddressInfo GetAddressInfo(Guid protocolId) => Address;
    public void SetAddressInfo(AddressInfo deviceAddresses) => Address = deviceAddresses;
    /// <summary>
    /// Network data is an empty list that echoes the requested protocol id, and SetNetworkData
    /// discards its input.
    /// </summary>
    public NetworkDataInfo GetNetworkDataInfo(Guid protocolId) => new NetworkDataInfo { ProtocolId = protocolId, NetworkDataItems = new FdtList<NetworkDataItem>() };
    public void SetNetworkData(NetworkData networkData) { }

    /// <summary>The communication channel the frame (the adapter) gave the DTM.</summary>
    public ICommunicationChannel Channel { get; private set; }

    /// <summary>Takes the frame's channel and, as DtmMain does once the device model publishes them, tells of its functions.</summary>
    public void EnableCommunication(ICommunicationChannel parentCommunicationChannel, ConnectMode connectMode)
    {
        // The channel is stored before FunctionsChanged is raised. EndConnect and EndDisconnect
        // dereference Channel, so calling them before EnableCommunication throws
        // NullReferenceException.
        Channel = parentCommunicationChannel;
        FunctionsChanged?.Invoke(DtmSystemTag, FunctionInfo);
    }

    /// <summary>Ends the DTM's connect through the frame's channel: the DTM is online.</summary>
    public ConnectResponse EndConnect(IAsyncResult connecting)
    {
        // The connect is finished on the frame's channel first and online is reported only after
        // that. If EndConnect throws, no online event is raised.
        var response = Channel.Communication.EndConnect(connecting);
        OnlineStateChanged?.Invoke(DtmSystemTag, OnlineState.OnlineMonitoringStarted, null);
        return response;
    }

    /// <summary>Ends the DTM's disconnect through the frame's channel: the DTM is offline.</summary>
    public void EndDisconnect(IAsyncResult disconnecting)
    {
        // As with connect, Offline is reported only after the channel's disconnect has ended
        // without throwing.
        Channel.Communication.EndDisconnect(disconnecting);
        OnlineStateChanged?.Invoke(DtmSystemTag, OnlineState.Offline, null);
    }

    /// <summary>
    /// Reading from the device completes at once, and each EndReadDataFromDevice counts one upload
    /// for the upload test.
    /// </summary>
    public IAsyncResult BeginReadDataFromDevice(ProgressCallback progress, AsyncCallback callback, object asyncState) => Done(callback, asyncState);
    public void EndReadDataFromDevice(IAsyncResult asyncResult) => Uploads++;
    /// <summary>
    /// Throws as soon as it is read, not only when it is used.
    /// </summary>
    public SupportedTransfer SupportedTransfers => throw new NotSupportedException();
    public event DeviceStatusChangedEventHandler DeviceStatusChanged { add { } remove { } }
    public void CancelReadDataFromDevice(IAsyncResult asyncResult) => throw new NotSupportedException();
    public IAsyncResult BeginWriteDataToDevice(ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
    public void EndWriteDataToDevice(IAsyncResult asyncResult) => throw new NotSupportedException();
    public void CancelWriteDataToDevice(IAsyncResult asyncResult) => throw new NotSupportedException();
    public IAsyncResult BeginReadDeviceStatus(ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
    public DeviceStatus EndReadDeviceStatus(IAsyncResult asyncResult) => throw new NotSupportedException();

    /// <summary>
    /// Completes at once. EndGetProcessData then returns a single item with id PV, which the
    /// channels test expects as the channel path TT101/PV.
    /// </summary>
    public IAsyncResult BeginGetProcessData(Guid protocolId, AsyncCallback callback, object asyncState) => Done(callback, asyncState);

    public ProcessDataInfo EndGetProcessData(IAsyncResult asyncResult) =>
        new ProcessDataInfo { ProcessDataItems = new FdtList<ProcessDataItem>(new ProcessDataItem { Id = "PV" }) };

    /// <summary>
    /// Only OnlineStateChanged and FunctionsChanged keep their handlers. The other events accept
    /// and drop subscriptions, so subscribing to them never fails.
    /// </summary>
    public event OnlineStateChangedEventHandler OnlineStateChanged;
    public event AddressInfoChangedEventHandler AddressInfoChanged { add { } remove { } }
    public event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged { add { } remove { } }
    public event ProcessDataChangedEventHandler ProcessDataChanged { add { } remove { } }
    public event FunctionsChangedEventHandler FunctionsChanged;
    public event DataInfoChangedEventHandler DataInfoChanged { add { } remove { } }
    public event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged { add { } remove { } }
    public event DataInfoChangedEventHandler DataValueChanged { add { } remove { } }
    public event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged { add { } remove { } }

    public void DisableCommunication() => throw new NotSupportedException();
    public IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
    public void EndStopCommunication(IAsyncResult asyncResult) => throw new NotSupportedException();
    public void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked) => throw new NotSupportedException();

    /// <summary>
    /// Report 1 as the FDT 2 DTM writes it: an XHTML file in the given folder, one menu with one variable and two items
    /// without a type (no comment, a comment without separator).
    /// </summary>
    public IAsyncResult BeginGenerateReport(int reportId, Uri directoryPath, ProgressCallback progress, AsyncCallback callback, object asyncState)
    {
        // Writes report<id>.html into the folder's local path, overwriting any earlier file of
        // that name. The documentation test expects this menu and variable to come back as
        // Process, Primary value, 12.5, Pressure and mbar.
        System.IO.File.WriteAllText(System.IO.Path.Combine(directoryPath.LocalPath, "report" + reportId + ".html"),
            "<html xmlns=\"http://www.w3.org/1999/xhtml\"><body><h1>Transmitter</h1><ul><li><!--MENU:process--><span title=\"label\">Process</span><ul>" +
            "<li><!--VARIABLE:pv:EDD_VT_FLOAT--><span title=\"label\">Primary value</span><table><tr><td>12.5</td><td>mbar</td></tr></table>" +
            "<table><tr><td>Pressure</td></tr></table></li><li><span title=\"label\">Note</span></li><li><!--NOTE--><span title=\"label\">Hint</span></li></ul></li></ul></body></html>");
        // The report id is passed as the async state so EndGenerateReport can rebuild the file
        // name; the caller's own asyncState is dropped.
        return Done(callback, reportId);
    }

    /// <summary>
    /// Returns only the file name, relative to the folder given to BeginGenerateReport.
    /// </summary>
    public string EndGenerateReport(IAsyncResult asyncResult) => "report" + asyncResult.AsyncState + ".html";
    public void CancelGenerateReport(IAsyncResult asyncResult) => throw new NotSupportedException();
    public IAsyncResult BeginGetDataInfo(ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
    public DataInfo EndGetDataInfo(IAsyncResult asyncResult) => throw new NotSupportedException();
    public void CancelGetDataInfo(IAsyncResult asyncResult) => throw new NotSupportedException();
    public IAsyncResult BeginRead(FdtList<ReadRequest> readRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
    public FdtList<ResponseInfo> EndRead(IAsyncResult asyncResult) => throw new NotSupportedException();
    public void CancelRead(IAsyncResult asyncResult) => throw new NotSupportedException();
    public IAsyncResult BeginWrite(FdtList<WriteRequest> writeRequests, ProgressCallback<FdtList<ResponseInfo>> progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
    public FdtList<ResponseInfo> EndWrite(IAsyncResult asyncResult) => throw new NotSupportedException();
    public void CancelWrite(IAsyncResult asyncResult) => throw new NotSupportedException();

    /// <summary>
    /// Completes an asynchronous call synchronously. The callback, if one is given, runs on the
    /// calling thread before Begin returns, and the result is already complete when the caller gets
    /// it.
    /// </summary>
    private static IAsyncResult Done(AsyncCallback callback, object asyncState)
    {
        var result = new Completed(asyncState);
        callback?.Invoke(result);
        return result;
    }

    private sealed class Completed : IAsyncResult
    {
        public Completed(object asyncState) { AsyncState = asyncState; }
        public object AsyncState { get; }
        /// <summary>
        /// The wait handle is created already signalled, so waiting on it returns at once.
        /// </summary>
        public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
        public bool CompletedSynchronously => true;
        public bool IsCompleted => true;
    }
}
