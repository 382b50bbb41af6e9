// Stands in for: FDT 2 .NET standard, Fdt.Transformers.Profinet.PnFdtCommunicationSchemaTransformer: FDT 2 PROFINET IO
// connect/read/write/disconnect objects to the FDT 1.2.1 PROFINET IO communication documents
// (FDTProfinetIOCommunicationSchema) and back. Written from the DTM adapter's PROFINET provider (031).
namespace Fdt.Transformers.Profinet
{
    using System;
    using System.Globalization;
    using System.Xml.Linq;
    using Fdt.Communication;
    using Fdt.Communication.Profinet;

    public class PnFdtCommunicationSchemaTransformer : FdtCommunicationSchemaTransformer
    {
        protected override string Protocol => "ProfinetIO";

        /// <summary>ConnectRequest: the station name and IP address of the device, with its vendor and device id.</summary>
        public override string CreateConnectRequestXml(ConnectRequest request)
        {
            var pnRequest = request as PnConnectRequest ?? throw new ArgumentException("Expected a PROFINET connect request", nameof(request));
            var body = new XElement(Ns + "ConnectRequest",
                new XAttribute("vendorID", pnRequest.ManufacturerId.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("deviceID", pnRequest.DeviceTypeId.ToString(CultureInfo.InvariantCulture)),
                new XAttribute("instance", pnRequest.LocalIndex.ToString(CultureInfo.InvariantCulture)));
            if (pnRequest.Address != null)
            {
                body.Add(new XElement(Ns + "DeviceAddress",
                    new XAttribute("nameOfStation", pnRequest.Address.NameOfStation ?? string.Empty),
                    new XAttribute("ipAddress", pnRequest.Address.IPAddress?.ToString() ?? string.Empty)));
            }

            return Fdt121Xml.ToXml(Fdt121Xml.Root(Ns, body));
        }

        /// <summary>TransactionRequest holding a ReadRequest (api, slot, subslot, index, length) or a WriteRequest with data.</summary>
        public override string CreateTransactionRequestXml(TransactionRequest request, Guid communicationReference)
        {
            XElement content;
            switch (request)
            {
                case PnReadRequest read:
                    content = new XElement(Ns + "ReadRequest", Location(read.Api, read.Slot, read.Subslot, read.Index),
                        new XAttribute("length", read.Length.ToString(CultureInfo.InvariantCulture)));
                    break;
                case PnWriteRequest write:
                    content = new XElement(Ns + "WriteRequest", Location(write.Api, write.Slot, write.Subslot, write.Index),
                        new XElement(Ns + "CommunicationData", new XAttribute("byteArray", Fdt121Xml.ToHex(write.CommunicationData))));
                    break;
                default:
                    throw new ArgumentException("Expected a PROFINET read or write request", nameof(request));
            }

            var body = new XElement(Ns + "TransactionRequest", CommunicationReferenceAttribute(communicationReference), content);
            return Fdt121Xml.ToXml(Fdt121Xml.Root(Ns, body));
        }

        /// <summary>TransactionResponse holding a ReadResponse (with data) or a WriteResponse.</summary>
        public override TransactionResponse CreateTransactionResponseFromXml(string xml)
        {
            var body = Fdt121Xml.Body(Fdt121Xml.Parse(xml), "TransactionResponse");
            var reference = ReadCommunicationReference(body);
            foreach (var content in body.Elements())
            {
                switch (content.Name.LocalName)
                {
                    case "ReadResponse":
                        var data = content.Element(Ns + "CommunicationData");
                        return new PnReadResponse
                        {
                            CommunicationReference = reference,
                            CommunicationData = Fdt121Xml.FromHex(data == null ? string.Empty : Fdt121Xml.Attribute(data, "byteArray")),
                        };
                    case "WriteResponse":
                        return new PnWriteResponse { CommunicationReference = reference };
                }
            }

            throw new FdtXmlTransformationException("The PROFINET transaction response holds no ReadResponse or WriteResponse");
        }

        private static object[] Location(uint api, ushort slot, ushort subslot, ushort index) => new object[]
        {
            new XAttribute("api", api.ToString(CultureInfo.InvariantCulture)),
            new XAttribute("slotNumber", slot.ToString(CultureInfo.InvariantCulture)),
            new XAttribute("subslotNumber", subslot.ToString(CultureInfo.InvariantCulture)),
            new XAttribute("index", index.ToString(CultureInfo.InvariantCulture)),
        };
    }
}
