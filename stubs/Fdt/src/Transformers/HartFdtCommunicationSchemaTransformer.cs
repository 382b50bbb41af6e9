// Stands in for: FDT 2 .NET standard, Fdt.Transformers.Hart.HartFdtCommunicationSchemaTransformer: FDT 2 HART
// connect/transaction/disconnect objects to the FDT 1.2.1 HART communication documents (FDTHARTCommunicationSchema)
// and back. Written from the DTM adapter's HART provider (032).
namespace Fdt.Transformers.Hart
{
    using System;
    using System.Globalization;
    using System.Xml.Linq;
    using Fdt.Communication;
    using Fdt.Communication.Hart;
    using Fdt.Dtm.Network.Hart;

    public class HartFdtCommunicationSchemaTransformer : FdtCommunicationSchemaTransformer
    {
        protected override string Protocol => "HART";

        /// <summary>
        /// ConnectRequest with the device's tag and, by addressing mode, its polling address (ShortAddress), its long tag
        /// (LongTag) or its long address (LongAddress).
        /// </summary>
        public override string CreateConnectRequestXml(ConnectRequest request)
        {
            var hartRequest = request as HartConnectRequest ?? throw new ArgumentException("Expected a HART connect request", nameof(request));
            var address = hartRequest.Address ?? throw new ArgumentException("The HART connect request has no address", nameof(request));

            var body = new XElement(Ns + "ConnectRequest",
                new XAttribute("longFrameRequired", address.AddressingMode == HartDeviceAddress.AddressingModeSelection.HartShortAddress ? "0" : "1"),
                new XAttribute("primaryMaster", "1"));
            if (!string.IsNullOrEmpty(address.ShortTag))
            {
                body.Add(new XAttribute(Fdt121Schema.NsFdt + "tag", address.ShortTag));
            }

            switch (address.AddressingMode)
            {
                case HartDeviceAddress.AddressingModeSelection.HartLongTag:
                    body.Add(new XElement(Ns + "LongTag", new XAttribute("longTag", address.LongTag ?? string.Empty)));
                    break;
                case HartDeviceAddress.AddressingModeSelection.HartLongAddress:
                    body.Add(new XElement(Ns + "LongAddress", new XAttribute("byteArray", Fdt121Xml.ToHex(address.LongAddress?.Bytes))));
                    break;
                case HartDeviceAddress.AddressingModeSelection.HartShortTag:
                    break;
                default:
                    body.Add(new XElement(Ns + "ShortAddress", new XAttribute("slaveAddress", address.ShortAddress.ToString(CultureInfo.InvariantCulture))));
                    break;
            }

            return Fdt121Xml.ToXml(Fdt121Xml.Root(Ns, body));
        }

        /// <summary>TransactionRequest: command number and the request data bytes on the given communication reference.</summary>
        public override string CreateTransactionRequestXml(TransactionRequest request, Guid communicationReference)
        {
            var hartRequest = request as HartTransactionRequest ?? throw new ArgumentException("Expected a HART transaction request", nameof(request));
            var body = new XElement(Ns + "TransactionRequest",
                CommunicationReferenceAttribute(communicationReference),
                new XAttribute("commandNumber", hartRequest.CommandNumber.ToString(CultureInfo.InvariantCulture)),
                new XElement(Ns + "CommunicationData", new XAttribute("byteArray", Fdt121Xml.ToHex(hartRequest.CommunicationData))));
            return Fdt121Xml.ToXml(Fdt121Xml.Root(Ns, body));
        }

        /// <summary>TransactionResponse: command number, response code, device status and the reply data bytes.</summary>
        public override TransactionResponse CreateTransactionResponseFromXml(string xml)
        {
            var body = Fdt121Xml.Body(Fdt121Xml.Parse(xml), "TransactionResponse");
            var response = new HartTransactionResponse
            {
                CommunicationReference = ReadCommunicationReference(body),
                CommandNumber = Fdt121Xml.ReadInt(Fdt121Xml.Attribute(body, "commandNumber"), "commandNumber"),
            };

            var responseCode = Fdt121Xml.Attribute(body, "responseCode");
            response.Status.CommandStatus = responseCode == null ? (int?)null : Fdt121Xml.ReadInt(responseCode, "responseCode");
            var deviceStatus = Fdt121Xml.Attribute(body, "deviceStatus");
            response.Status.DeviceStatus = deviceStatus == null ? (byte)0 : (byte)Fdt121Xml.ReadInt(deviceStatus, "deviceStatus");

            var data = body.Element(Ns + "CommunicationData");
            response.CommunicationData = Fdt121Xml.FromHex(data == null ? string.Empty : Fdt121Xml.Attribute(data, "byteArray"));
            return response;
        }
    }
}
