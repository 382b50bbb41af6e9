// Stands in for: FDT 2 .NET standard, Fdt.Transformers.FdtCommunicationSchemaTransformer: converts the FDT 2
// communication data objects into the FDT 1.2.1 communication documents of a protocol (FDT<P>CommunicationSchema)
// that an FDT 1.2 communication channel takes, and its answers back. Written from the DTM adapter's protocol
// providers (022, 024, 031, 032); the protocol-specific frames are in the subclasses.
namespace Fdt.Transformers
{
    using System;
    using System.Xml.Linq;
    using Fdt.Communication;

    public abstract class FdtCommunicationSchemaTransformer
    {
        /// <summary>Also accept the unqualified attributes FDT 1.2.0 channels write.</summary>
        public bool Fdt120Compatibility { get; set; }

        /// <summary>The protocol's name in its schema name, e.g. HART for FDTHARTCommunicationSchema.</summary>
        protected abstract string Protocol { get; }

        protected XNamespace Ns => Fdt121Schema.CommunicationNamespace(Protocol);

        public abstract string CreateConnectRequestXml(ConnectRequest request);

        public abstract string CreateTransactionRequestXml(TransactionRequest request, Guid communicationReference);

        public abstract TransactionResponse CreateTransactionResponseFromXml(string xml);

        /// <summary>The answer of a connect: the protocol's connect response carrying the channel's communication reference.</summary>
        public virtual ConnectResponse CreateConnectResponseFromXml(string xml)
        {
            var body = Fdt121Xml.Body(Fdt121Xml.Parse(xml), "ConnectResponse");
            var response = CreateConnectResponse(body);
            response.CommunicationReference = ReadCommunicationReference(body);
            return response;
        }

        public virtual string CreateDisconnectRequestXml(DisconnectRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var body = new XElement(Ns + "DisconnectRequest", CommunicationReferenceAttribute(request.CommunicationReference));
            AddDisconnectRequestContent(body, request);
            return Fdt121Xml.ToXml(Fdt121Xml.Root(Ns, body));
        }

        public virtual DisconnectResponse CreateDisconnectResponseFromXml(string xml)
        {
            var body = Fdt121Xml.Body(Fdt121Xml.Parse(xml), "DisconnectResponse");
            return new DisconnectResponse { CommunicationReference = ReadCommunicationReference(body) };
        }

        /// <summary>
        /// A CommunicationError document (the channel's answer when a request failed): its error code and description,
        /// with a nested CommunicationError as the inner error.
        /// </summary>
        public virtual CommunicationError CreateCommunicationErrorFromXml(string xml)
        {
            return ReadCommunicationError(Fdt121Xml.Body(Fdt121Xml.Parse(xml), "CommunicationError"));
        }

        protected virtual ConnectResponse CreateConnectResponse(XElement body) => new ConnectResponse();

        protected virtual void AddDisconnectRequestContent(XElement body, DisconnectRequest request)
        {
        }

        protected Guid ReadCommunicationReference(XElement body) =>
            Fdt121Xml.ReadGuid(Fdt121Xml.FdtAttribute(body, "communicationReference", Fdt120Compatibility), "communicationReference");

        /// <summary>The reference in the lower-case form Guid.ToString gives.</summary>
        protected static XAttribute CommunicationReferenceAttribute(Guid communicationReference) =>
            new XAttribute(Fdt121Schema.NsFdt + "communicationReference", communicationReference.ToString());

        private CommunicationError ReadCommunicationError(XElement element)
        {
            var errorCode = Fdt121Xml.FdtAttribute(element, "errorCode", true);
            var error = new CommunicationError(ToCommunicationErrors(errorCode), errorCode, Fdt121Xml.FdtAttribute(element, "errorDescriptor", true));
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName == "CommunicationError")
                {
                    error.InnerError = ReadCommunicationError(child);
                    break;
                }
            }

            return error;
        }

        /// <summary>The FDT 2 error whose name the code gives (case-insensitive); an unknown code is a failure.</summary>
        private static CommunicationErrors ToCommunicationErrors(string errorCode)
        {
            return Enum.TryParse(errorCode, true, out CommunicationErrors error) && Enum.IsDefined(typeof(CommunicationErrors), error)
                ? error
                : CommunicationErrors.Failed;
        }
    }
}
