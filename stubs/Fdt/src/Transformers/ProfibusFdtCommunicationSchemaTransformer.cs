// Stands in for: FDT 2 .NET standard, Fdt.Transformers.Profibus.ProfibusFdtCommunicationSchemaTransformer: FDT 2
// PROFIBUS DP/V1 connect/read/write/disconnect objects to the FDT 1.2.1 PROFIBUS DP/V1 communication documents
// (FDTProfibusDPV1CommunicationSchema) and back. Written from the DTM adapter's PROFIBUS provider (022).
namespace Fdt.Transformers.Profibus
{
    using System;
    using System.Globalization;
    using System.Xml.Linq;
    using Fdt.Communication;
    using Fdt.Communication.Profibus;
    using Fdt.Dtm.Network.Profibus;

    public class ProfibusFdtCommunicationSchemaTransformer : FdtCommunicationSchemaTransformer
    {
        protected override string Protocol => "ProfibusDPV1";

        public override string CreateConnectRequestXml(ConnectRequest request)
        {
            var dpv1Request = request as Dpv1ConnectRequest ?? throw new ArgumentException("Expected a DP/V1 connect request", nameof(request));
            var body = new XElement(Ns + "ConnectRequest",
                new XAttribute("busAddress", (dpv1Request.Address?.BusAddress ?? 0).ToString(CultureInfo.InvariantCulture)),
                new XAttribute("api", "0"),
                new XAttribute("timeout", dpv1Request.Timeout.ToString(CultureInfo.InvariantCulture)));
            return Fdt121Xml.ToXml(Fdt121Xml.Root(Ns, body));
        }

        /// <summary>The DP/V1 connect response with the bus address and api the channel connected to.</summary>
        protected override ConnectResponse CreateConnectResponse(XElement body)
        {
            return new Dpv1ConnectResponse
            {
                BusAddress = new ProfibusDeviceAddress((byte)Fdt121Xml.ReadInt(Fdt121Xml.Attribute(body, "busAddress") ?? "0", "busAddress")),
                Api = Fdt121Xml.ReadInt(Fdt121Xml.Attribute(body, "api") ?? "0", "api"),
            };
        }

        /// <summary>A disconnect carries no address in FDT 2: busAddress and api are written as 0.</summary>
        protected override void AddDisconnectRequestContent(XElement body, DisconnectRequest request)
        {
            body.Add(new XAttribute("busAddress", "0"), new XAttribute("api", "0"));
            if (request is Dpv1DisconnectRequest dpv1 && dpv1.Abort)
            {
                body.Add(new XAttribute("abort", "1"));
            }
        }

        /// <summary>TransactionRequest holding a ReadRequest (slot, index) or a WriteRequest (slot, index, data).</summary>
        public override string CreateTransactionRequestXml(TransactionRequest request, Guid communicationReference)
        {
            XElement content;
            switch (request)
            {
                case Dpv1ReadRequest read:
                    content = new XElement(Ns + "ReadRequest", SlotIndex(read.Slot, read.Index));
                    break;
                case Dpv1WriteRequest write:
                    content = new XElement(Ns + "WriteRequest", SlotIndex(write.Slot, write.Index),
                        new XElement(Ns + "CommunicationData", new XAttribute("byteArray", Fdt121Xml.ToHex(write.CommunicationData))));
                    break;
                default:
                    throw new ArgumentException("Expected a DP/V1 read or write request", nameof(request));
            }

            var body = new XElement(Ns + "TransactionRequest", CommunicationReferenceAttribute(communicationReference), content);
            return Fdt121Xml.ToXml(Fdt121Xml.Root(Ns, body));
        }

        /// <summary>TransactionResponse holding a ReadResponse (with the data read) or a WriteResponse.</summary>
        public override TransactionResponse CreateTransactionResponseFromXml(string xml)
        {
            var body = Fdt121Xml.Body(Fdt121Xml.Parse(xml), "TransactionResponse");
            var reference = ReadCommunicationReference(body);
            foreach (var content in body.Elements())
            {
                byte slot = (byte)Fdt121Xml.ReadInt(Fdt121Xml.Attribute(content, "slotNumber") ?? "0", "slotNumber");
                byte index = (byte)Fdt121Xml.ReadInt(Fdt121Xml.Attribute(content, "index") ?? "0", "index");
                switch (content.Name.LocalName)
                {
                    case "ReadResponse":
                        var data = content.Element(Ns + "CommunicationData");
                        return new Dpv1ReadResponse
                        {
                            CommunicationReference = reference, Slot = slot, Index = index,
                            CommunicationData = Fdt121Xml.FromHex(data == null ? string.Empty : Fdt121Xml.Attribute(data, "byteArray")),
                        };
                    case "WriteResponse":
                        return new Dpv1WriteResponse { CommunicationReference = reference, Slot = slot, Index = index };
                }
            }

            throw new FdtXmlTransformationException("The DP/V1 transaction response holds no ReadResponse or WriteResponse");
        }

        private static object[] SlotIndex(byte slot, byte index) => new object[]
        {
            new XAttribute("slotNumber", slot.ToString(CultureInfo.InvariantCulture)),
            new XAttribute("index", index.ToString(CultureInfo.InvariantCulture)),
        };
    }
}
