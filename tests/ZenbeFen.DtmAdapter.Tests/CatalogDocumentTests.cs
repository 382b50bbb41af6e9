using System;
using System.Xml;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Xunit;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Validator;
using ZenbeFen.DtmAdapter.Managers.CatalogManagement;
using ZenbeFen.FdiDtm.Common;

namespace ZenbeFen.DtmAdapter.Tests;

/// <summary>
/// The documents the frame's catalog jobs rest on: GetInformation lists the device types, and the DtmDeviceType
/// element the frame hands back to InitNew names the device type to create; incoming documents are checked against
/// their schema.
/// </summary>
public class CatalogDocumentTests
{
    [Fact]
    public void DeviceTypeFromGetInformationIsTheOneInitNewCreates()
    {
        var id = new EddGuid(0x26, 0x1234, 1, EddGuidType.TechnologySpecific, CommunicationProtocol.HART, 1, 1);
        var configuration = new DeviceTypeConfiguration(DeviceTypeCategory.Device, new IdentityInfo((Guid)id, "Transmitter", "Vendor", "1.0"),
            new DatasetFormatId(Guid.NewGuid()), new BusCategory(Guid.NewGuid(), "HART"), CommunicationCapability.Online, new DeviceClassification("SENSOR"));

        var information = DtmInformationDocument.ToXml(null, null, new[] { configuration });

        var document = new XmlDocument();
        document.LoadXml(information);
        var deviceType = document.SelectSingleNode("//*[local-name()='DtmDeviceType']");
        Assert.Equal("Transmitter", deviceType.SelectSingleNode("*[local-name()='VersionInformation']/@name")?.Value);
        Assert.Equal("sensor", ((XmlElement)deviceType).GetAttribute("classificationId", "x-schema:FDTDataTypesSchema.xml"));
        var initNewDocument = "<FDT xmlns=\"x-schema:DTMDeviceTypeSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\">" + deviceType.OuterXml + "</FDT>";
        Assert.Equal(id, DtmDeviceTypeElement.Parse(initNewDocument, out var error));
        Assert.Null(error);

        Assert.Equal(EddGuid.Empty, DtmDeviceTypeElement.Parse("<FDT><DtmDeviceType/></FDT>", out error));
        Assert.Contains("fdt:id", error);
    }

    [Fact]
    public void IncomingDocumentMustUseItsSchema()
    {
        var schemas = new[] { "DTMFunctionCallSchema.xml" };

        var valid = new XmlValidator("<FDT xmlns=\"x-schema:DTMFunctionCallSchema.xml\"><FunctionCall functionId=\"1\"/></FDT>", null, schemas).Validate();
        var otherSchema = new XmlValidator("<FDT xmlns=\"x-schema:DTMParameterSchema.xml\"/>", null, schemas).Validate();
        var noXml = new XmlValidator("<FDT", null, schemas).Validate();

        Assert.True(valid.IsSuccess());
        Assert.False(otherSchema.IsSuccess());
        Assert.False(noXml.IsSuccess());
    }
}
