using System;
using System.Collections;
using System.Collections.Generic;
using Fdt;
using Fdt.Communication;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.DataAccess;
using Fdt.Dtm.Functions;
using Fdt.Dtm.IO;
using Fdt.Dtm.Network;
using Fdt.Dtm.Reporting;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Hart;
using Jigfdt.Fdt100;
using LightInject;
using Xunit;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>
/// GetChannels of an FDT 1.2 DTM: the process data items of the FDT 2 DTM become the channels the frame sees, each with
/// the path "system tag/item id". Behind the licence check: the tests give the DTM object its container through its
/// test hooks, with a stand-in catalog (as in <see cref="PersistenceTests"/>) and a stand-in FDT 2 DTM that lists its
/// process data.
/// </summary>
[Collection("DtmAdapterTestEnvironment")]
public sealed class ChannelTests : IDisposable
{
    private static readonly EddGuid DeviceType = new EddGuid(0x26, 0x1234, 1, EddGuidType.TechnologySpecific, CommunicationProtocol.HART, 1, 1);

    private readonly CatalogFolder _Folder = new CatalogFolder();
    private readonly ProcessDataDtm _Fdt2Dtm = new ProcessDataDtm();
    private IServiceContainer _Container;

    public ChannelTests()
    {
        var configuration = new DeviceTypeConfiguration(DeviceTypeCategory.Device, new IdentityInfo((Guid)DeviceType, "Transmitter", "Vendor", "1.0"),
            new DatasetFormatId(Guid.NewGuid()), HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Device), CommunicationCapability.Online, new DeviceClassification("SENSOR"));
        DtmAdapterTestEnvironment.GetIoC = id =>
        {
            _Container = DtmAdapterServiceContainer.CreateNew();
            _Container.RegisterInstance<IDtmConfiguration>(new PersistenceTests.DeviceTypes(configuration));
            _Container.Register<Fdt.Dtm.IDtm>(factory => _Fdt2Dtm);
            return _Container;
        };
    }

    public void Dispose()
    {
        DtmAdapterTestEnvironment.Cleanup();
        _Folder.Dispose();
    }

    [Fact]
    public void ProcessDataItemsOfTheFdt2DtmBecomeTheChannelsOfTheFdt12Dtm()
    {
        var dtm = new DtmMainAdapter();
        var environment = _Container.GetInstance<IDtmAdapterEnvironment>();
        environment.DtmRootPath = _Folder.Path;
        environment.DtmDataPath = _Folder.Path;
        dtm.EnvironmentFdtFrame("TT101", new PersistenceTests.Frame());
        ((Jigfdt.Fdt100.IDtm)dtm).InitNew("<FDT xmlns=\"x-schema:DTMDeviceTypeSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><fdt:DtmDeviceType fdt:id=\"" + (Guid)DeviceType + "\"/></FDT>");

        var channels = ((IDtmChannel)dtm).GetChannels();

        Assert.Equal(2, channels.Count);
        var paths = new List<string>();
        foreach (DictionaryEntry entry in channels)
        {
            paths.Add(((IFdtChannel)entry.Value).GetChannelPath());
        }

        paths.Sort();
        Assert.Equal(new[] { "TT101/PV", "TT101/SV" }, paths);
        Assert.Equal(HartBasicInfo.ProtocolId, _Fdt2Dtm.AskedProtocol);
    }

    /// <summary>An FDT 2 DTM as far as GetChannels reads it: its active protocol and two process data items.</summary>
    private sealed class ProcessDataDtm : Fdt.Dtm.IDtm, INetworkData, IProcessData
    {
        public Guid AskedProtocol { get; private set; }

        public FdtList<BusCategory> ActiveProtocols { get; set; } = new FdtList<BusCategory>(HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Device));

        public IAsyncResult BeginGetProcessData(Guid protocolId, AsyncCallback callback, object asyncState)
        {
            AskedProtocol = protocolId;
            return new Done(asyncState);
        }

        public ProcessDataInfo EndGetProcessData(IAsyncResult asyncResult) =>
            new ProcessDataInfo { ProcessDataItems = new FdtList<ProcessDataItem>(new ProcessDataItem { Id = "PV" }, new ProcessDataItem { Id = "SV" }) };

        public INetworkData NetworkData => this;
        public IProcessData ProcessData => this;

        public Guid DtmSystemTag => Guid.Empty;
        public string DtmSystemGuiLabel { get; set; }
        public IFunctions Functions => null;
        public IReporting Reporting => null;
        public IOnlineOperation OnlineOperations => null;
        public IInstanceData InstanceData => null;
        public IDeviceData DeviceData => null;
        public IDtmUiMessaging DtmUiMessaging => null;
        public event OnlineStateChangedEventHandler OnlineStateChanged { add { } remove { } }
        public event AddressInfoChangedEventHandler AddressInfoChanged { add { } remove { } }
        public event NetworkDataInfoChangedEventHandler NetworkDataInfoChanged { add { } remove { } }
        public event ProcessDataChangedEventHandler ProcessDataChanged { add { } remove { } }
        public void Init(string dtmRootPath, string initData, Guid dtmSystemTag, UserInfo userInfo, IFrame frame) => throw new NotSupportedException();
        public void InitData(Guid deviceTypeId, IDataset dataset) => throw new NotSupportedException();
        public void LoadData(Guid deviceTypeId, IDataset dataset) => throw new NotSupportedException();
        public IAsyncResult BeginConfiguration(ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        public void EndConfiguration(IAsyncResult asyncResult) => throw new NotSupportedException();
        public void Run() => throw new NotSupportedException();
        public IAsyncResult BeginRelease(bool deleteInstance, ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        public void EndRelease(IAsyncResult asyncResult) => throw new NotSupportedException();
        public void EnableCommunication(ICommunicationChannel parentCommunicationChannel, ConnectMode connectMode) => throw new NotSupportedException();
        public void DisableCommunication() => throw new NotSupportedException();
        public IAsyncResult BeginStopCommunication(ProgressCallback progress, AsyncCallback callback, object asyncState) => throw new NotSupportedException();
        public void EndStopCommunication(IAsyncResult asyncResult) => throw new NotSupportedException();
        public AddressInfo GetAddressInfo(Guid protocolId) => throw new NotSupportedException();
        public NetworkDataInfo GetNetworkDataInfo(Guid protocolId) => throw new NotSupportedException();
        public void SetAddressInfo(AddressInfo deviceAddresses) => throw new NotSupportedException();
        public void SetNetworkData(NetworkData networkData) => throw new NotSupportedException();
        public void SetIOSignalInfo(Guid protocolId, string id, string frameApplicationTag, bool isLocked) => throw new NotSupportedException();
    }

    private sealed class Done : IAsyncResult
    {
        public Done(object asyncState) { AsyncState = asyncState; }
        public object AsyncState { get; }
        public System.Threading.WaitHandle AsyncWaitHandle { get; } = new System.Threading.ManualResetEvent(true);
        public bool CompletedSynchronously => true;
        public bool IsCompleted => true;
    }
}
