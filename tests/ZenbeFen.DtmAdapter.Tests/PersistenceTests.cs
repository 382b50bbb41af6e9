using System;
using System.Collections.Generic;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Hart;
using Jigfdt.COMInterop;
using Jigfdt.Fdt100;
using LightInject;
using Xunit;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>
/// A new DTM instance of a device type is saved into the frame's stream and a new DTM object loads it back (InitNew,
/// Save, Load, Environment). Behind the licence check: the tests give each DTM object its container and paths through
/// its test hooks; the DTM type's catalog (011's DeviceModelConfiguration, itself behind the licence check) is a
/// stand-in holding one HART device type.
/// </summary>
[Collection("DtmAdapterTestEnvironment")]
public sealed class PersistenceTests : IDisposable
{
    private static readonly EddGuid DeviceType = new EddGuid(0x26, 0x1234, 1, EddGuidType.TechnologySpecific, CommunicationProtocol.HART, 1, 1);

    private readonly CatalogFolder _Folder = new CatalogFolder();
    private readonly List<IServiceContainer> _Containers = new List<IServiceContainer>();

    public PersistenceTests()
    {
        var configuration = new DeviceTypeConfiguration(DeviceTypeCategory.Device, new IdentityInfo((Guid)DeviceType, "Transmitter", "Vendor", "1.0"),
            new DatasetFormatId(Guid.NewGuid()), HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Device), CommunicationCapability.Online, new DeviceClassification("SENSOR"));
        DtmAdapterTestEnvironment.GetIoC = id =>
        {
            var container = DtmAdapterServiceContainer.CreateNew();
            container.RegisterInstance<IDtmConfiguration>(new DeviceTypes(configuration));
            _Containers.Add(container);
            return container;
        };
    }

    public void Dispose()
    {
        DtmAdapterTestEnvironment.Cleanup();
        _Folder.Dispose();
    }

    [Fact]
    public void NewInstanceIsSavedAndLoadedWithItsDeviceType()
    {
        var created = NewDtm(out _);
        Assert.True(created.EnvironmentFdtFrame("TT101", new Frame()));
        Assert.True(((Jigfdt.Fdt100.IDtm)created).InitNew(DeviceTypeDocument((Guid)DeviceType)));
        var stream = new ComStream();
        ((UCOMIPersistStreamInit)created).Save(stream, true);

        stream.Data.Position = 0;
        var loaded = NewDtm(out var loadedEnvironment);
        ((UCOMIPersistStreamInit)loaded).Load(stream);

        Assert.True(stream.Data.Length > 0);
        Assert.True(loaded.EnvironmentFdtFrame("TT102", new Frame()));
        Assert.Equal(DeviceType, loadedEnvironment.ActiveDeviceType);
    }

    [Fact]
    public void InitNewRefusesADeviceTypeTheDtmDoesNotKnow()
    {
        var dtm = NewDtm(out _);
        dtm.EnvironmentFdtFrame("TT101", new Frame());

        Assert.False(((Jigfdt.Fdt100.IDtm)dtm).InitNew(DeviceTypeDocument(Guid.NewGuid())));
        Assert.False(((Jigfdt.Fdt100.IDtm)dtm).InitNew("<FDT><DtmDeviceType/></FDT>"));
    }

    /// <summary>A dropped transaction gives back a data subset that held no data at its start without the data written since.</summary>
    [Fact]
    public void RollbackEmptiesASubsetThatHeldNoDataAtTheRollbackPoint()
    {
        var subsets = new ZenbeFen.DtmAdapter.Managers.DatasetManagement.DtmDataSubsetDictionary();
        subsets.Add("unset", null);
        subsets.SetRollbackPoint();
        subsets["unset"].WriteData(new byte[] { 1 });

        subsets.Rollback();

        Assert.Null(subsets["unset"].ReadData());
    }

    private DtmMainAdapter NewDtm(out IDtmAdapterEnvironment environment)
    {
        var dtm = new DtmMainAdapter();
        environment = _Containers[_Containers.Count - 1].GetInstance<IDtmAdapterEnvironment>();
        environment.DtmRootPath = _Folder.Path;
        environment.DtmDataPath = _Folder.Path;
        return dtm;
    }

    private static string DeviceTypeDocument(Guid deviceType) =>
        "<FDT xmlns=\"x-schema:DTMDeviceTypeSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><fdt:DtmDeviceType fdt:id=\"" + deviceType + "\"/></FDT>";

    /// <summary>The DTM type's catalog: one device type, without icons or bitmaps.</summary>
    internal sealed class DeviceTypes : IDtmConfiguration, IDtmResources
    {
        private readonly DeviceTypeConfiguration _Type;

        public DeviceTypes(DeviceTypeConfiguration type)
        {
            _Type = type;
        }

        public IdentityInfo DtmIdentity => new IdentityInfo(Guid.Empty, "Transmitter DTM", "DTM Vendor", "2.1");
        public IEnumerable<CompatibleDatasetFormat> CompatibleDatasetFormats => new CompatibleDatasetFormat[0];
        public void Initialize(string dtmRootPath, IDtmCustomSettings customSettings, IDtmLogger logger) { }
        public IEnumerable<TypeConfiguration> GetDeviceTypes(ProgressCallback progressCallback) => new TypeConfiguration[] { _Type };
        public TypeConfiguration GetDeviceType(Guid identifier) => identifier == _Type.Identity.Id ? _Type : null;
        public IEnumerable<FdtBitmapInfo> GetFdtBitmaps(Guid deviceTypeId) => new FdtBitmapInfo[0];
        public IEnumerable<FdtIconInfo> GetFdtIcons(Guid deviceTypeId) => new FdtIconInfo[0];
        public System.Drawing.Icon GetIcon(string iconId) => null;
        public System.Drawing.Bitmap GetBitmap(string bitmapId) => null;
    }

    internal sealed class Frame : IFdtContainer, IDtmEvents, IFdtActiveX
    {
        /// <summary>Set when the DTM tells the frame that its functions changed.</summary>
        public System.Threading.ManualResetEventSlim FunctionsChanged { get; } = new System.Threading.ManualResetEventSlim();

        /// <summary>The error messages the DTM sent the frame.</summary>
        public List<string> ErrorMessages { get; } = new List<string>();

        /// <summary>The system tags the DTM reported prepared to release.</summary>
        public List<string> PreparedToRelease { get; } = new List<string>();

        /// <summary>The function calls whose control the DTM asked the frame to open.</summary>
        public List<string> OpenedControls { get; } = new List<string>();

        /// <summary>The online states the DTM reported.</summary>
        public List<bool> OnlineStates { get; } = new List<bool>();

        /// <summary>The folder of the frame's FDT schema files.</summary>
        public string SchemaPath { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>The invoked functions and uploads the DTM reported finished, with their outcome.</summary>
        public List<(string InvokeId, bool Success)> FinishedFunctions { get; } = new List<(string, bool)>();

        public bool OpenActiveXControlRequest(string systemTag, string functionCall)
        {
            OpenedControls.Add(functionCall);
            return true;
        }

        public bool CloseActiveXControlRequest(string invokeId) => true;

        public bool SaveRequest(string systemTag) => true;
        public bool LockDataSet(string systemTag) => true;
        public bool UnlockDataSet(string systemTag) => true;
        public string GetXmlSchemaPath() => SchemaPath;
        public void OnPreparedToRelease(string systemTag) => PreparedToRelease.Add(systemTag);
        public void OnParameterChanged(string systemTag, string parameter) { }
        public void OnErrorMessage(string systemTag, string errorMessage) => ErrorMessages.Add(errorMessage);
        public void OnProgress(string systemTag, string title, short percent, bool show) { }
        public void OnUploadFinished(string invokeId, bool success) => FinishedFunctions.Add((invokeId, success));
        public void OnDownloadFinished(string invokeId, bool success) { }
        public void OnApplicationClosed(string invokeId) { }
        public void OnFunctionChanged(string systemTag) => FunctionsChanged.Set();
        public void OnChannelFunctionChanged(string systemTag, string channelPath) { }
        public void OnPrint(string systemTag, string functionCall) { }
        public void OnNavigation(string systemTag) { }
        public void OnOnlineStateChanged(string systemTag, bool onlineState) => OnlineStates.Add(onlineState);
        public void OnPreparedToReleaseCommunication(string systemTag) { }
        public void OnInvokedFunctionFinished(string invokeId, bool success) => FinishedFunctions.Add((invokeId, success));
        public void OnScanResponse(string invokeId, string response) { }
    }
}
