using System;
using System.Xml;
using Fdt;
using Fdt.Communication;
using Fdt.Communication.Hart;
using Fdt.Dtm;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Reporting;
using Fdt.Hart;
using Xunit;
using ZenbeFen.DtmAdapter.FdtLayer;
using ZenbeFen.DtmAdapter.Managers.FunctionManagement;
using ZenbeFen.DtmAdapter.Managers.ParameterManagement;
using ZenbeFen.DtmAdapter.ProtocolHart;
using ZenbeFen.FdiDtm.Core;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>
/// The adapter's own documents on the GetFunctions and SetParameters jobs: the FDT 2 DTM's functions as the FDT 1.2
/// function document, and the frame's parameter document read back through the active protocol's provider.
/// </summary>
public class DtmDocumentTests
{
    [Fact]
    public void FunctionsOfTheFdt2DtmBecomeTheFdt12FunctionDocument()
    {
        var functions = new FunctionInfo
        {
            FunctionItems = new FdtList<FunctionItem>(
                new UiFunction(1, "Configuration", true, false) { ApplicationId = Fdt.ApplicationId.Configuration, Descriptor = "configure" },
                new UiFunction(2, "Diagnosis", false, false)),
        };
        var reports = new ReportInfo { ReportTypes = new FdtList<ReportTypeInfo>(new ReportTypeInfo(1, "Configuration report"), new ReportTypeInfo(2, "Diagnosis report")) };

        var xml = DtmFunctionDocument.ToXml(functions, "/dtm/icon.ico", reportInfo: reports);

        var document = new XmlDocument();
        document.LoadXml(xml);
        var standard = (XmlElement)document.SelectSingleNode("//*[local-name()='StandardFunction']");
        var plain = (XmlElement)document.SelectSingleNode("//*[local-name()='Function']");
        Assert.Equal("1", standard.GetAttribute("functionId"));
        Assert.Equal("fdtConfiguration", standard.SelectSingleNode("*[local-name()='ApplicationId']/@applicationId")?.Value);
        Assert.Equal("1", standard.GetAttribute("printableStandardFunction"));
        Assert.Equal("2", plain.GetAttribute("functionId"));
        Assert.Equal("0", plain.GetAttribute("printable"));
        Assert.Equal(DtmFunctionDocument.EmptyXmlDocument, DtmFunctionDocument.ToXml(new FunctionInfo(), "/dtm/icon.ico"));
    }

    [Fact]
    public void TransactionsGoOutWithTheChannelsSpellingOfTheCommunicationReference()
    {
        var provider = new ProtocolProviderHart(new[] { HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Device) }, new NullLogger());
        var reference = Guid.NewGuid();
        var channelSpelling = reference.ToString().ToUpperInvariant();
        var connectFrame = "<FDT xmlns=\"x-schema:FDTHARTCommunicationSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                           "<ConnectResponse fdt:communicationReference=\"" + channelSpelling + "\"/></FDT>";

        var connected = provider.ConvertToFdt2ConnectResponse(connectFrame);
        var kept = CommunicationReferenceHelper.FromConnectResponse(connectFrame, connected);
        var request = provider.BuildFdt1TransactionRequest(new FdtList<TransactionRequest>(new HartTransactionRequest(0) { CommunicationData = new byte[0] }), connected.CommunicationReference);
        var sent = CommunicationReferenceHelper.Replace(request, kept);

        Assert.Equal(channelSpelling, kept);
        Assert.Contains(channelSpelling, sent);
        Assert.DoesNotContain(reference.ToString(), sent);
    }

    [Fact]
    public void FramesParameterDocumentGivesTagAndAddress()
    {
        var provider = new ProtocolProviderHart(new[] { HartBasicInfo.CreateBusCategory(BusCategory.CategoryType.Device) }, new NullLogger());
        var xml = "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:DTMParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" +
                  "<DtmDevice fdt:tag=\"TT101\"><BusInformation><SlaveAddress slaveAddress=\"7\"/></BusInformation></DtmDevice></FDT>";

        var parameters = DtmParameterDocument.FromXml(new NullLogger(), provider, xml);
        var broken = DtmParameterDocument.FromXml(new NullLogger(), provider, "<FDT");

        Assert.Null(parameters.ParsingErrors);
        Assert.Equal("TT101", parameters.Tag);
        var address = ((Fdt.Dtm.Network.DeviceAddress<Fdt.Dtm.Network.Hart.HartDeviceAddress>)parameters.AddressInfoList[HartBasicInfo.ProtocolId].DeviceAddresses[0]).ProtocolSpecificDeviceAddress;
        Assert.Equal(7, address.ShortAddress);
        Assert.Equal("Error loading XML", broken.ParsingErrors);
    }
}
