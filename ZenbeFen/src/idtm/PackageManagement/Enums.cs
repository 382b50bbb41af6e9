/*
 * Enumerations for a package: where a document came from, and the state of the package, its
 * certificate and its signature. Each one starts with Unknown, which has value zero, so an unset
 * field reads as Unknown.
 */
using System.CodeDom.Compiler;

namespace ZenbeFen.idtm.PackageManagement
{
    public enum DocumentSource
    {
        Unknown,
        Documents,
        CommunicationProfileSupportFiles,
        Images,
        ManufacturerImage
    }

    public enum PackageState
    {
        Unknown,
        Valid,
        Invalid,
        Broken,
        InvalidStructure
    }

    public enum CertificateStatus
    {
        Unknown,
        Invalid,
        Valid
    }

    public enum SignatureStatus
    {
        Unknown,
        Invalid,
        Valid
    }
}
