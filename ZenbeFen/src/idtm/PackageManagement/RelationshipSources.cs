/*
 * URI constants used as relationship types that link the parts of an FDI package: images,
 * documentation, protocol attachments, the EDD, the package catalog, UIPs and the registration
 * certificate.
 */
namespace ZenbeFen.idtm.PackageManagement
{
    public static class RelationshipSources
    {
        public const string AttachmentDeviceImage =
            "http://fdi-cooperation.com/2010/relationships/attachment-image";

        public const string AttachmentDocumentation =
            "http://fdi-cooperation.com/2010/relationships/attachment-documentation";

        public const string AttachmentProtocol = "http://fdi-cooperation.com/2010/relationships/attachment-protocol";

        public const string Edd = "http://fdi-cooperation.com/2010/relationships/edd";

        public const string PackageCatalog = "http://fdi-cooperation.com/2010/relationships/package-catalog";

        public const string Uip = "http://fdi-cooperation.com/2010/relationships/uip";

        public const string RegistrationCert = "http://fdi-cooperation.com/2010/relationships/attachment-registrationCert";
        /// <summary>
        /// Holds the same URI as AttachmentProtocol, so any relationship that matches one also
        /// matches the other.
        /// </summary>
        public const string ProtocolSupportedFile = "http://fdi-cooperation.com/2010/relationships/attachment-protocol";
    }
}
