/*
 * Where a catalog document came from; unset fields default to Unknown.
 */
namespace ZenbeFen.iDtm.PackageManagement
{
    public enum DocumentSource
    {
        Unknown,
        Documents,
        CommunicationProfileSupportFiles,
        Images,
        ManufacturerImage
    }
}
