/*
 * Relationship type identifiers in the FDI cooperation namespace for the parts of a package:
 * device images, documentation, protocol files, EDD, package catalog, UIP and registration
 * certificate.
 */
namespace ZenbeFen.iDtm.PackageManagement
{
    public static class RelationshipSources
    {
        public const string AttachmentDeviceImage = "http://fdi-cooperation.com/2010/relationships/attachment-image";
        public const string AttachmentDocumentation = "http://fdi-cooperation.com/2010/relationships/attachment-documentation";
        public const string AttachmentProtocol = "http://fdi-cooperation.com/2010/relationships/attachment-protocol";
        public const string Edd = "http://fdi-cooperation.com/2010/relationships/edd";
        public const string PackageCatalog = "http://fdi-cooperation.com/2010/relationships/package-catalog";
        public const string Uip = "http://fdi-cooperation.com/2010/relationships/uip";
        public const string RegistrationCert = "http://fdi-cooperation.com/2010/relationships/attachment-registrationCert";
        /// <summary>
        /// Holds the same string as AttachmentProtocol, so both constants match exactly the same
        /// relationships.
        /// </summary>
        public const string ProtocolSupportedFile = "http://fdi-cooperation.com/2010/relationships/attachment-protocol";
    }
}
