/*
 * Relationship type identifiers naming the kinds of parts inside a package, all URIs under one
 * shared prefix; the last four constants are aliases carrying the same values as earlier ones.
 */
namespace ZenbeFen.DtmManager.Infrastructure.PackageManagement
{
    public static class RelationshipSources
    {
        public  const string AttachmentDeviceImage = "http://fdi-cooperation.com/2010/relationships/attachment-image";

        public const string AttachmentDocumentation = "http://fdi-cooperation.com/2010/relationships/attachment-documentation";

        public const string AttachmentProtocol = "http://fdi-cooperation.com/2010/relationships/attachment-protocol";

        public const string Edd = "http://fdi-cooperation.com/2010/relationships/edd";

        public const string PackageCatalog = "http://fdi-cooperation.com/2010/relationships/package-catalog";

        public const string Uip = "http://fdi-cooperation.com/2010/relationships/uip";

        public const string RegistrationCert = "http://fdi-cooperation.com/2010/relationships/attachment-registrationCert";
        
        /// <summary>
        /// Holds the same value as AttachmentProtocol, so the two kinds cannot be told apart by
        /// relationship type.
        /// </summary>
        public const string ProtocolSupportedFile = "http://fdi-cooperation.com/2010/relationships/attachment-protocol";

        // The names the package parser uses.
        public const string Catalog = PackageCatalog;

        public const string AttachmentImage = AttachmentDeviceImage;

        public const string AttachmentDocu = AttachmentDocumentation;

        public const string AttachmentRegistrationCert = RegistrationCert;
    }
}
