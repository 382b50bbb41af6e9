/*
 * Drives a DtmMainAdapter through a frame's FDT 1.2 calls. Each test's constructor installs a
 * container factory that registers a catalog with one HART device type and the recording FDT 2 DTM
 * object. Most tests start from ConfiguredDtm, which sets the paths, attaches the recording frame,
 * calls InitNew and Config, and pumps GuiThreadCallback until the frame hears its functions
 * changed. Work the adapter queues for the GUI thread runs only when the test thread calls
 * GuiThreadCallback, so each asynchronous step is followed by a bounded polling loop. FrameChannel
 * records fieldbus frames and delivers its answers only when ServeGuiThreadUntil calls Answer.
 */
using System;
using System.Linq;
using System.Xml;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Datatypes.Hart;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.Network;
using Fdt.Dtm.Network.Hart;
using Fdt.Hart;
using Jigfdt.Fdt100;
using LightInject;
using Xunit;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>
/// The jobs of a running FDT 1.2 DTM: Config starts the FDT 2 DTM (Init, InitData, configuration, Run, the active
/// protocol) and tells the frame its functions; then GetChannels lists the FDT 2 DTM's process data items as channels (a
/// channel call with a document outside the frame's schema is refused), GetInformation, GetFunctions,
/// InvokeFunctionRequest, GetParameters, SetParameters, SetLanguage (which restarts the FDT 2 DTM in the new language),
/// SetCommunication with the FDT 2 DTM's connect, transaction and disconnect through the frame's channel and its online
/// state, UploadRequest, GetDocumentation, and PrepareToRelease; with the product's FDT 2 DTM,
/// Config is refused without the licence key and the frame is told. GetDeviceIdentificationInformation of a started
/// DTM describes the device type on its protocol.
/// Behind the licence check: the DTM object gets its container through its test hooks, with the stand-in catalog of
/// <see cref="PersistenceTests"/> and the stand-in FDT 2 DTM (<see cref="Fdt2DtmStandIn"/>) in place of 011's DTM in
/// DtmMain. The test thread is the frame's GUI thread and does what 017's message window does for it: it runs the
/// DTM's calls queued for that thread (<see cref="DtmMainAdapter.GuiThreadCallback"/>).
/// </summary>
[Collection("DtmAdapterTestEnvironment")]
public sealed class RunningDtmTests : IDisposable
{
    /// <summary>
    /// User information passed to Config, naming a planning engineer user level and a project.
    /// </summary>
    private const string PlanningEngineer = "<FDT><FDTUserInformation userName=\"tester\" userLevel=\"planningEngineer\" projectName=\"plant\"/></FDT>";
    /// <summary>
    /// Namespace of the FDT data types; tests use it to read namespaced attributes such as id,
    /// name, display and descriptor.
    /// </summary>
    private const string DataTypes = "x-schema:FDTDataTypesSchema.xml";
    /// <summary>
    /// The manufacturer 0x26 and device type 0x1234 given here come back in the identification test
    /// as their decimal forms, 38 and 4660.
    /// </summary>
    private static readonly EddGuid DeviceType = new EddGuid(0x26, 0x1234, 1, EddGuidType.TechnologySpecific, CommunicationProtocol.HART, 1, 1);

    private readonly CatalogFolder _Folder = new CatalogFolder();
    /// <summary>
    /// A single FDT 2 DTM object per test. The container factory returns this same object on every
    /// resolve, so assertions on it see everything the adapter did.
    /// </summary>
    private readonly Fdt2DtmStandIn _Fdt2Dtm = new Fdt2DtmStandIn();
    /// <summary>
    /// The recording frame from PersistenceTests; its lists collect what the DTM tells the frame.
    /// </summary>
    private readonly PersistenceTests.Frame _Frame = new PersistenceTests.Frame();
    /// <summary>
    /// Set by the container factory. Tests read it only after creating a DtmMainAdapter, which is
    /// when the factory runs.
    /// </summary>
    private IServiceContainer _Container;

    /// <summary>
    /// Asks for the catalog's device type by its Guid; InitNew and
    /// GetDeviceIdentificationInformation both take it.
    /// </summary>
    private static string DeviceTypeDocument =>
        "<FDT xmlns=\"x-schema:DTMDeviceTypeSchema.xml\" xmlns:fdt=\"" + DataTypes + "\"><fdt:DtmDeviceType fdt:id=\"" + (Guid)DeviceType + "\"/></FDT>";
    /// <summary>
    /// Kept so the licence test can build a container with the same catalog but without the FDT 2
    /// DTM registration.
    /// </summary>
    private readonly DeviceTypeConfiguration _Configuration;

    public RunningDtmTests()
    {
        // The Descriptor comes back in the documentation's VersionInformation descriptor
        // attribute.
        var configuration = _Configuration = new DeviceTypeConfiguration(DeviceTypeCategory.Device, new IdentityInfo((Guid)DeviceType, "Transmitter", "Vendor", "1.0"),
            new DatasetFormatId(Guid.NewGuid()), HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Device), CommunicationCapability.Online, new DeviceClassification("SENSOR"))
        {
            Descriptor = "Pressure transmitter",
        };
        // Adds HART identification with manufacturer 0x26 and device type 0x1234 at specific
        // support. The remaining identification values are left null.
        configuration.AddDeviceIdentInfo(configuration.BusCategories[0], new DeviceIdentInfo<HartDeviceIdentInfo>(DeviceSupportLevel.SpecificSupport,
            new HartDeviceIdentInfo(HartBasicInfo.ProtocolId, new DeviceIdentValue<int?>(0x26), new DeviceIdentValue<int?>(0x1234), null, null, null, null, null, null, null)));
        // Overwrites the static GetIoC of the shared environment. The collection attribute keeps
        // these tests from running in parallel with other tests in that collection that set it
        // too.
        DtmAdapterTestEnvironment.GetIoC = id =>
        {
            _Container = DtmAdapterServiceContainer.CreateNew();
            _Container.RegisterInstance<IDtmConfiguration>(new PersistenceTests.DeviceTypes(configuration));
            // Registering Fdt.Dtm.IDtm makes the adapter use _Fdt2Dtm. The licence test's factory
            // leaves this out.
            _Container.Register<Fdt.Dtm.IDtm>(factory => _Fdt2Dtm);
            return _Container;
        };
    }

    public void Dispose()
    {
        // Cleanup resets the shared test environment before the folder with the written files is
        // removed.
        DtmAdapterTestEnvironment.Cleanup();
        _Folder.Dispose();
    }

    [Fact]
    public void ConfigStartsTheFdt2DtmAndGetFunctionsListsItsFunctions()
    {
        var dtm = ConfiguredDtm();

        // _Folder.Path is expected as the FDT 2 DTM's root path and the EddGuid, converted to a
        // Guid, as its device type.
        Assert.Equal(_Folder.Path, _Fdt2Dtm.InitializedWithRootPath);
        Assert.Equal((Guid)DeviceType, _Fdt2Dtm.InitializedDeviceType);
        Assert.True(_Fdt2Dtm.Configured && _Fdt2Dtm.Running);
        Assert.Equal(HartBasicInfo.ProtocolId, _Fdt2Dtm.ActiveProtocols[0].ProtocolId);
        // The GUI label is expected to be the catalog device type's name, not the system tag
        // TT101.
        Assert.Equal("Transmitter", _Fdt2Dtm.DtmSystemGuiLabel);
        // Function 1, which has an application id, is expected as a StandardFunction with
        // applicationId fdtConfiguration. Function 2 is expected as a plain Function with
        // printable 0.
        var functions = Load(((Jigfdt.Fdt100.IDtm)dtm).GetFunctions("<FDT operationPhase=\"engineering\"/>"));
        var standard = (XmlElement)functions.SelectSingleNode("//*[local-name()='StandardFunction']");
        var plain = (XmlElement)functions.SelectSingleNode("//*[local-name()='Function']");
        Assert.Equal("1", standard.GetAttribute("functionId"));
        Assert.Equal("fdtConfiguration", standard.SelectSingleNode("*[local-name()='ApplicationId']/@applicationId")?.Value);
        Assert.Equal("1", standard.GetAttribute("printableStandardFunction"));
        Assert.Equal("2", plain.GetAttribute("functionId"));
        Assert.Equal("0", plain.GetAttribute("printable"));
    }

    [Fact]
    public void GetChannelsListsTheProcessDataOfTheFdt2DtmAsChannels()
    {
        var dtm = ConfiguredDtm();

        var channel = SingleChannel(dtm);

        // The path joins the system tag given to EnvironmentFdtFrame with the FDT 2 DTM's process
        // data item id PV.
        Assert.Equal("TT101/PV", channel.GetChannelPath());
    }

    /// <summary>
    /// The frame's schema file for the operation phase document is a W3C schema requiring the operationPhase attribute;
    /// a document in the schema's namespace without it is refused, while the operation phase's empty document is taken.
    /// </summary>
    [Fact]
    public void ADocumentOutsideItsSchemaIsRefusedAndTheFrameIsTold()
    {
        // Writes a one-attribute schema into the test folder. The frame's schema path is then
        // pointed there, so the adapter validates channel documents against it.
        System.IO.File.WriteAllText(System.IO.Path.Combine(_Folder.Path, "FDTOperationPhaseSchema.xml"),
            "<xs:schema xmlns:xs=\"http://www.w3.org/2001/XMLSchema\" targetNamespace=\"x-schema:FDTOperationPhaseSchema.xml\">" +
            "<xs:element name=\"FDT\"><xs:complexType><xs:attribute name=\"operationPhase\" type=\"xs:string\" use=\"required\"/></xs:complexType></xs:element></xs:schema>");
        _Frame.SchemaPath = _Folder.Path;
        var channel = (IFdtChannelActiveXInformation)SingleChannel(ConfiguredDtm());

        // The required operationPhase is missing. The call still returns, and the validation
        // failure is expected as a single message sent to the frame.
        channel.GetChannelFunctions("<FDT xmlns=\"x-schema:FDTOperationPhaseSchema.xml\"/>");

        var error = Assert.Single(_Frame.ErrorMessages);
        Assert.StartsWith("XML Document validation error", error);
        Assert.Contains("operationPhase", error);
        // Cleared so the second check sees only messages from the second call.
        _Frame.ErrorMessages.Clear();
        // The empty operation-phase document must pass validation. Only validation errors are
        // ruled out; other messages may still arrive.
        channel.GetChannelFunctions(ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDTNamespace.FDT12.FDTOperationPhase.GetEmptyDocument());
        Assert.DoesNotContain(_Frame.ErrorMessages, message => message.StartsWith("XML Document validation error"));
    }

    /// <summary>The attribute list of sibling elements written without whitespace between them keeps every sibling.</summary>
    [Fact]
    public void AnElementListWithoutWhitespaceGivesTheAttributeOfEverySibling()
    {
        // No whitespace text nodes lie between the three A elements.
        using var reader = new XmlTextReader(new System.IO.StringReader("<FDT><A id=\"1\"/><A id=\"2\"/><A id=\"3\"/></FDT>"));

        // A null return is the success result expected here. The ids arrive through the out
        // parameter in document order.
        Assert.Null(ZenbeFen.DtmAdapter.Core.XmlReaderHelper.SearchForAttributesOfElementList(reader, 1, "A", "id", out var ids));

        Assert.Equal(new[] { "1", "2", "3" }, ids);
    }

    /// <summary>The frame's answer to the DTM's user dialog: a denied dialog without a resultMessage reads as No.</summary>
    [Fact]
    public void ADeniedUserDialogWithoutResultMessageReadsAsNo()
    {
        // A denied result status with no resultMessage is expected to map to MessageBoxResult.No.
        Assert.Equal(System.Windows.MessageBoxResult.No, ZenbeFen.DtmAdapter.FdtLayer.FdtUserDialogDocument.FromXml(
            "<FDT xmlns=\"x-schema:FDTUserMessageSchema.xml\"><FDTUserMessage resultStatus=\"denied\"/></FDT>"));
    }

    [Fact]
    public void GetInformationOfTheRunningDtmListsItsDeviceTypeWithTheDtmsIdentity()
    {
        var dtm = ConfiguredDtm();

        // Unlike GetFunctions, GetInformation takes no document argument.
        var information = Load(((IDtmInformation)dtm).GetInformation());

        var dtmInfo = information.SelectSingleNode("//*[local-name()='DtmInfo']/*[local-name()='VersionInformation']");
        // The identity values are the catalog's DtmIdentity (Transmitter DTM, DTM Vendor, 2.1),
        // not the device type's identity.
        Assert.Equal("Transmitter DTM", dtmInfo.Attributes["name"]?.Value);
        Assert.Equal("DTM Vendor", dtmInfo.Attributes["vendor"]?.Value);
        Assert.Equal("2.1", dtmInfo.Attributes["version"]?.Value);
        // The catalog holds one device type, so exactly one DtmDeviceType is expected.
        var deviceType = (XmlElement)Assert.Single(information.SelectNodes("//*[local-name()='DtmDeviceType']").Cast<XmlNode>());
        // The id attribute lies in the data types namespace and holds the Guid in its default
        // string form.
        Assert.Equal(((Guid)DeviceType).ToString(), deviceType.GetAttribute("id", DataTypes));
        Assert.Equal("Transmitter", deviceType.SelectSingleNode("*[local-name()='VersionInformation']/@name")?.Value);
    }

    [Fact]
    public void GetParametersOfTheRunningDtmGivesTagAddressAndDeviceType()
    {
        var dtm = ConfiguredDtm();

        // An empty string is passed as the first argument of GetParameters.
        var parameters = Load(((IDtmParameter)dtm).GetParameters(""));

        // The tag is expected as Transmitter, matching the GUI label, while the slave address 3 is
        // the FDT 2 DTM's initial HART polling address.
        Assert.Equal("Transmitter", parameters.SelectSingleNode("//*[local-name()='DtmDevice']/@*[local-name()='tag']")?.Value);
        Assert.Equal("3", parameters.SelectSingleNode("//*[local-name()='SlaveAddress']/@slaveAddress")?.Value);
        // OrdinalIgnoreCase lets the Guid appear in either letter case in the parameter document.
        Assert.Contains(((Guid)DeviceType).ToString(), parameters.OuterXml, StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public void SetParametersGivesTheFramesAddressToTheFdt2Dtm()
    {
        var dtm = ConfiguredDtm();

        // Sets slave address 7 in the frame's parameter document, which must reach the FDT 2 DTM
        // through SetAddressInfo.
        Assert.True(((IDtmParameter)dtm).SetParameters("", "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"" + DataTypes + "\">" +
            "<DtmDevice fdt:tag=\"TT101\"><BusInformation><SlaveAddress slaveAddress=\"7\"/></BusInformation></DtmDevice></FDT>"));

        // The replaced address object is cast back to its HART form to read the short address.
        var address = ((DeviceAddress<HartDeviceAddress>)_Fdt2Dtm.Address.DeviceAddresses[0]).ProtocolSpecificDeviceAddress;
        Assert.Equal(7, address.ShortAddress);
    }

    [Fact]
    public void InvokeFunctionRequestAsksTheFrameToOpenTheFunctionsControl()
    {
        var dtm = ConfiguredDtm();
        const string Call = "<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" xmlns:func=\"x-schema:DTMFunctionsSchema.xml\"><FDTFunctionCall func:functionId=\"{0}\"/></FDT>";

        // Function 9 is not in the FDT 2 DTM's list, so the request is refused at once; function 1
        // is accepted.
        Assert.False(((Jigfdt.Fdt100.IDtm)dtm).InvokeFunctionRequest("inv-9", string.Format(Call, 9)));
        Assert.True(((Jigfdt.Fdt100.IDtm)dtm).InvokeFunctionRequest("inv-1", string.Format(Call, 1)));
        // Polls up to 300 rounds of 10 ms, about 3 s, running queued GUI-thread work until the
        // frame hears that the function finished.
        for (var i = 0; i < 300 && _Frame.FinishedFunctions.Count == 0; i++)
        {
            dtm.GuiThreadCallback();
            System.Threading.Thread.Sleep(10);
        }

        Assert.Equal(("inv-1", true), Assert.Single(_Frame.FinishedFunctions));
        // The control request the frame received must name function 1.
        Assert.Contains("functionId=\"1\"", Assert.Single(_Frame.OpenedControls));
    }

    [Fact]
    public void SetLanguageRestartsTheFdt2DtmInTheFramesLanguage()
    {
        var dtm = ConfiguredDtm();
        // Before SetLanguage the init data holds no en-US, so the later Contains shows that the
        // restart passed the new language.
        Assert.DoesNotContain("en-US", _Fdt2Dtm.InitializedWithInitData);

        // 1033 is the Windows LCID of en-US. The restarted DTM's init data is expected to carry it
        // as the JSON pair dtmLanguage: en-US.
        Assert.True(((Jigfdt.Fdt100.IDtm)dtm).SetLanguage(1033));

        // One release shows that the FDT 2 DTM was stopped before it was started again.
        Assert.Equal(1, _Fdt2Dtm.Releases);
        Assert.Contains("\"dtmLanguage\":\"en-US\"", _Fdt2Dtm.InitializedWithInitData);
        Assert.True(_Fdt2Dtm.Configured);
    }

    [Fact]
    public void PrepareToReleaseReleasesTheFdt2DtmAndTellsTheFrame()
    {
        var dtm = ConfiguredDtm();

        // PrepareToRelease returns at once. The frame's OnPreparedToRelease arrives later, through
        // the GUI-thread queue.
        Assert.True(((Jigfdt.Fdt100.IDtm)dtm).PrepareToRelease());
        for (var i = 0; i < 300 && _Frame.PreparedToRelease.Count == 0; i++)
        {
            dtm.GuiThreadCallback();
            System.Threading.Thread.Sleep(10);
        }

        // The frame hears the system tag TT101. The release count and the cleared Running flag
        // come from EndRelease.
        Assert.Equal("TT101", Assert.Single(_Frame.PreparedToRelease));
        Assert.Equal(1, _Fdt2Dtm.Releases);
        Assert.False(_Fdt2Dtm.Running);
    }

    [Fact]
    public void GetDeviceIdentificationInformationDescribesTheDeviceTypeOnItsProtocol()
    {
        // Only the paths and the frame are set here, without InitNew or Config, so the
        // identification comes from the catalog alone.
        var dtm = new DtmMainAdapter();
        var environment = _Container.GetInstance<IDtmAdapterEnvironment>();
        environment.DtmRootPath = _Folder.Path;
        environment.DtmDataPath = _Folder.Path;
        Assert.True(dtm.EnvironmentFdtFrame("TT101", _Frame));

        // The protocol id is passed in the braces form that ToString("B") gives.
        var xml = ((IDtmInformation2)dtm).GetDeviceIdentificationInformation(DeviceTypeDocument, HartBasicInfo.ProtocolId.ToString("B"));

        var identification = Load(xml);
        Assert.Equal("x-schema:FDTHARTDeviceTypeIdentSchema.xml", identification.DocumentElement.NamespaceURI);
        // 0x26 is 38 and 0x1234 is 4660 in decimal, and the attribute values are expected in
        // decimal.
        Assert.Equal("38", identification.SelectSingleNode("//*[local-name()='IdManufacturer']/@*[local-name()='manufacturerIdentificationCode']")?.Value);
        Assert.Equal("4660", identification.SelectSingleNode("//*[local-name()='IdTypeID']/@*[local-name()='deviceTypeID']")?.Value);
        Assert.Equal("specificSupport", identification.SelectSingleNode("//*[local-name()='DeviceIdentification']/@*[local-name()='idDTMSupportLevel']")?.Value);
    }

    [Fact]
    public void ConnectTransactionAndDisconnectOfTheFdt2DtmGoThroughTheFramesChannelAndTheFrameHearsItsOnlineState()
    {
        var dtm = ConfiguredDtm();
        var channel = new FrameChannel();
        // The frame's channel goes to the adapter, which is expected to hand the FDT 2 DTM a
        // channel through EnableCommunication.
        Assert.True(((Jigfdt.Fdt100.IDtm)dtm).SetCommunication(channel));
        // The test calls this communication object as the FDT 2 DTM would.
        var communication = _Fdt2Dtm.Channel.Communication;

        var connecting = communication.BeginConnect(new HartConnectRequest(HartBasicInfo.ProtocolId, Guid.NewGuid(), new HartDeviceAddress(3, "TT", "TT101")), null, null, null, null);
        // Running the queued GUI-thread work lets the adapter send ConnectRequest to FrameChannel,
        // and Answer then delivers the connect response.
        ServeGuiThreadUntil(dtm, channel, connecting);
        // EndConnect on the recording DTM raises OnlineStateChanged; the frame's online state
        // arrives through the GUI-thread queue.
        var connected = _Fdt2Dtm.EndConnect(connecting);
        ServeGuiThreadUntil(dtm, channel, () => _Frame.OnlineStates.Count == 1);

        // The constructor argument 3 appears in the sent frame as commandNumber 3, and the data
        // byte 0x01 appears as byteArray 01.
        var request = new HartTransactionRequest(3) { Id = "req-1", CommunicationData = new byte[] { 0x01 } };
        var exchanging = communication.BeginCommunicationRequest(new FdtList<TransactionRequest>(request), connected.CommunicationReference, null, null, null);
        ServeGuiThreadUntil(dtm, channel, exchanging);
        // Exactly one response is expected, of the HART type, built from FrameChannel's fixed
        // answer.
        var answer = Assert.IsType<HartTransactionResponse>(Assert.Single(communication.EndCommunicationRequest(exchanging)));

        var disconnecting = communication.BeginDisconnect(new HartDisconnectRequest(connected.CommunicationReference), null, null, null);
        ServeGuiThreadUntil(dtm, channel, disconnecting);
        _Fdt2Dtm.EndDisconnect(disconnecting);
        ServeGuiThreadUntil(dtm, channel, () => _Frame.OnlineStates.Count == 2);

        // The frame must hear online on connect and then offline on disconnect, in that order.
        Assert.Equal(new[] { true, false }, _Frame.OnlineStates);
        // The reference the DTM gets back is the one FrameChannel put into its connect response.
        Assert.Equal(FrameChannel.Reference, connected.CommunicationReference);
        // Frames[0] is the connect frame with the requested slave address; Frames[1] is the
        // transaction frame.
        Assert.Contains("slaveAddress=\"3\"", channel.Frames[0]);
        Assert.Contains("commandNumber=\"3\"", channel.Frames[1]);
        Assert.Contains("byteArray=\"01\"", channel.Frames[1]);
        Assert.Equal("req-1", answer.Id);
        // byteArray 0A0B from the answer comes back as the bytes 0x0A, 0x0B, and deviceStatus 64
        // as the device status.
        Assert.Equal(new byte[] { 0x0A, 0x0B }, answer.CommunicationData);
        Assert.Equal(64, answer.Status.DeviceStatus);
    }

    [Fact]
    public void UploadRequestReadsTheDeviceThroughTheFdt2DtmAndTellsTheFrame()
    {
        var dtm = ConfiguredDtm();
        // The channel is set first because the upload goes through the FDT 2 DTM's read from the
        // device.
        Assert.True(((Jigfdt.Fdt100.IDtm)dtm).SetCommunication(new FrameChannel()));

        // UploadRequest returns at once. Completion reaches the frame later, through
        // OnUploadFinished or OnInvokedFunctionFinished, both of which add to FinishedFunctions.
        Assert.True(((IDtmOnlineParameter)dtm).UploadRequest("up-1", ""));
        for (var i = 0; i < 300 && _Frame.FinishedFunctions.Count == 0; i++)
        {
            dtm.GuiThreadCallback();
            System.Threading.Thread.Sleep(10);
        }

        Assert.Equal(("up-1", true), Assert.Single(_Frame.FinishedFunctions));
        // Exactly one EndReadDataFromDevice must have run.
        Assert.Equal(1, _Fdt2Dtm.Uploads);
    }

    /// <summary>
    /// The host runs GetDocumentation, called on the frame's GUI thread, in its DoEvents mode (Windows Forms message
    /// pump; under Mono it needs an X display, e.g. Xvfb).
    /// </summary>
    [Fact]
    public void GetDocumentationTurnsTheFdt2DtmsReportIntoTheDocumentationDocument()
    {
        var dtm = ConfiguredDtm();

        // Asks for the documentation of function 1. The adapter is expected to turn report 1's
        // XHTML file into this document.
        var documentation = Load(((IDtmDocumentation)dtm).GetDocumentation("<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\" " +
            "xmlns:func=\"x-schema:DTMFunctionsSchema.xml\"><FDTFunctionCall func:functionId=\"1\"/></FDT>"));

        var root = documentation.DocumentElement;
        Assert.Equal("x-schema:DTMDocumentationSchema.xml", root.NamespaceURI);
        // The title is the device type name. The descriptor comes from the configuration's
        // Descriptor.
        Assert.Equal("Transmitter", root.GetAttribute("title"));
        Assert.Equal("Pressure transmitter", root.SelectSingleNode("*[local-name()='VersionInformation']/@descriptor")?.Value);
        // The menu becomes an outer DocumentVariables named Process, holding the variable one
        // level down.
        var variable = (XmlElement)root.SelectSingleNode("*[local-name()='DocumentVariables']/*[local-name()='DocumentVariables']/*[local-name()='DocumentVariable']");
        Assert.Equal("Process", ((XmlElement)variable.ParentNode).GetAttribute("name", DataTypes));
        Assert.Equal("Primary value", variable.GetAttribute("name", DataTypes));
        // The display value and unit come from the first table's two cells, and the descriptor
        // from the second table.
        Assert.Equal("12.5", variable.GetAttribute("display", DataTypes));
        Assert.Equal("Pressure", variable.GetAttribute("descriptor", DataTypes));
        Assert.Equal("mbar", variable.SelectSingleNode(".//*[local-name()='EnumeratorEntry']/@name")?.Value);
    }

    /// <summary>Runs the DTM's calls queued for the frame's GUI thread and the channel's answers until the call ends.</summary>
    private static void ServeGuiThreadUntil(DtmMainAdapter dtm, FrameChannel channel, IAsyncResult call) => ServeGuiThreadUntil(dtm, channel, () => call.IsCompleted);

    /// <summary>
    /// Each round runs queued GUI-thread work, then the channel's queued answers, then sleeps 10
    /// ms, for up to 500 rounds or about 5 s. On timeout it returns without failing, leaving the
    /// following End call or assertion to fail.
    /// </summary>
    private static void ServeGuiThreadUntil(DtmMainAdapter dtm, FrameChannel channel, Func<bool> done)
    {
        for (var i = 0; i < 500 && !done(); i++)
        {
            dtm.GuiThreadCallback();
            channel.Answer();
            System.Threading.Thread.Sleep(10);
        }
    }

    /// <summary>
    /// The frame's HART channel: it takes the DTM's connect and transaction frames and answers them on the frame's
    /// thread, as a frame's channel does after the call returned.
    /// </summary>
    private sealed class FrameChannel : IFdtCommunication
    {
        /// <summary>
        /// A new reference per run, so the test can check that the DTM's connection carries exactly
        /// this value.
        /// </summary>
        public static readonly Guid Reference = Guid.NewGuid();
        /// <summary>
        /// The HART communication document; {0} takes the response element.
        /// </summary>
        private const string Hart = "<FDT xmlns=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:fdt=\"" + DataTypes + "\">{0}</FDT>";
        /// <summary>
        /// Answers wait here until Answer runs them, so responses reach the DTM only after its
        /// request call has returned.
        /// </summary>
        private readonly System.Collections.Generic.Queue<Action> _Answers = new System.Collections.Generic.Queue<Action>();
        /// <summary>
        /// Taken from ConnectRequest and used by the later transaction and disconnect answers, so
        /// ConnectRequest must come first.
        /// </summary>
        private IFdtCommunicationEvents _Callback;

        public System.Collections.Generic.List<string> Frames { get; } = new System.Collections.Generic.List<string>();

        public void Answer()
        {
            // The count is checked again after each answer, so answers queued while answering also
            // run in the same call.
            while (_Answers.Count > 0)
            {
                _Answers.Dequeue()();
            }
        }

        public bool ConnectRequest(IFdtCommunicationEvents callBack, string invokeId, string protocolId, string fieldbusFrame)
        {
            _Callback = callBack;
            Frames.Add(fieldbusFrame);
            // The answer keeps the invokeId so the DTM can match the response to its request.
            // Returning true only accepts the request.
            _Answers.Enqueue(() => _Callback.OnConnectResponse(invokeId, string.Format(Hart, "<ConnectResponse fdt:communicationReference=\"" + Reference + "\"/>")));
            return true;
        }

        public bool TransactionRequest(string invokeId, string fieldbusFrame)
        {
            Frames.Add(fieldbusFrame);
            // A fixed response for any transaction: command 3, response code 0, device status 64,
            // and data 0A0B.
            _Answers.Enqueue(() => _Callback.OnTransactionResponse(invokeId, string.Format(Hart,
                "<TransactionResponse fdt:communicationReference=\"" + Reference + "\" commandNumber=\"3\" responseCode=\"0\" deviceStatus=\"64\"><CommunicationData byteArray=\"0A0B\"/></TransactionResponse>")));
            return true;
        }

        public bool DisconnectRequest(string invokeId, string fieldbusFrame)
        {
            Frames.Add(fieldbusFrame);
            _Answers.Enqueue(() => _Callback.OnDisconnectResponse(invokeId, string.Format(Hart, "<DisconnectResponse fdt:communicationReference=\"" + Reference + "\"/>")));
            return true;
        }

        public void Abort(string fieldbusFrame) { }
        public string GetSupportedProtocols() => throw new NotSupportedException();
        public bool SequenceBegin(string fieldbusFrame) => throw new NotSupportedException();
        public bool SequenceStart(string fieldbusFrame) => throw new NotSupportedException();
        public bool SequenceEnd(string fieldbusFrame) => throw new NotSupportedException();
    }

    /// <summary>Without the stand-in, DtmMain runs the product's FDT 2 DTM (011), which refuses without the licence key.</summary>
    [Fact]
    public void ConfigWithTheProductsDtmIsRefusedWithoutTheLicenceKeyAndTheFrameIsTold()
    {
        // This factory registers no Fdt.Dtm.IDtm, so the adapter has to use its own FDT 2 DTM.
        DtmAdapterTestEnvironment.GetIoC = id =>
        {
            _Container = DtmAdapterServiceContainer.CreateNew();
            _Container.RegisterInstance<IDtmConfiguration>(new PersistenceTests.DeviceTypes(_Configuration));
            return _Container;
        };
        var dtm = new DtmMainAdapter();
        var environment = _Container.GetInstance<IDtmAdapterEnvironment>();
        // The root path is a nested folder under the test folder.
        environment.DtmRootPath = System.IO.Path.Combine(_Folder.Path, "FDT", "DTMs", "Product");
        environment.DtmDataPath = _Folder.Path;
        Assert.True(dtm.EnvironmentFdtFrame("TT101", _Frame));
        Assert.True(((Jigfdt.Fdt100.IDtm)dtm).InitNew(DeviceTypeDocument));

        // Config is expected to return false. The error reaches the frame later, through the
        // GUI-thread queue, so the loop below waits for it.
        Assert.False(((Jigfdt.Fdt100.IDtm)dtm).Config(PlanningEngineer));
        for (var i = 0; i < 300 && _Frame.ErrorMessages.Count == 0; i++)
        {
            dtm.GuiThreadCallback();
            System.Threading.Thread.Sleep(10);
        }

        // 011's DTM type reads the product settings, whose licence key stays missing.
        Assert.Contains(_Frame.ErrorMessages, message => message.Contains("DtmLicenseReaderBase"));
    }

    /// <summary>The single channel of the DTM.</summary>
    private static IFdtChannel SingleChannel(DtmMainAdapter dtm)
    {
        // GetChannels is enumerated as DictionaryEntry items, and the single entry's value is the
        // channel.
        var channels = ((IDtmChannel)dtm).GetChannels();
        return (IFdtChannel)Assert.Single(((System.Collections.IEnumerable)channels).Cast<System.Collections.DictionaryEntry>()).Value;
    }

    /// <summary>A new instance of the device type after Config, once the frame has heard of its functions.</summary>
    private DtmMainAdapter ConfiguredDtm()
    {
        var dtm = new DtmMainAdapter();
        var environment = _Container.GetInstance<IDtmAdapterEnvironment>();
        environment.DtmRootPath = _Folder.Path;
        environment.DtmDataPath = _Folder.Path;
        Assert.True(dtm.EnvironmentFdtFrame("TT101", _Frame));
        Assert.True(((Jigfdt.Fdt100.IDtm)dtm).InitNew(DeviceTypeDocument));
        Assert.True(((Jigfdt.Fdt100.IDtm)dtm).Config(PlanningEngineer));
        // Waits up to 500 rounds of 10 ms, about 5 s, for OnFunctionChanged, running queued
        // GUI-thread work between waits.
        for (var i = 0; i < 500 && !_Frame.FunctionsChanged.Wait(10); i++)
        {
            dtm.GuiThreadCallback();
        }

        // Fails here if the frame never heard of the functions within the wait.
        Assert.True(_Frame.FunctionsChanged.IsSet);
        return dtm;
    }

    private static XmlDocument Load(string xml)
    {
        // Checking for null first lets a refused call fail with a clear assertion instead of
        // inside LoadXml.
        Assert.NotNull(xml);
        var document = new XmlDocument();
        document.LoadXml(xml);
        return document;
    }
}
