/*
 * Numbers where a document comes from; several names share one value.
 */
namespace ZenbeFen.DtmManager.Interfaces.DataObjects
{
    public enum DocumentSource
    {
        Unknown,
        Documents,
        CommunicationProfileSupportFiles,
        Images,
        ManufacturerImage,

        // Names the package parser and the migration give the sources.
        CatalogRelationshipImages = Images,
        CatalogRelationshipDocumentation = Documents,
        CatalogRelationshipProtocolSupportFiles = CommunicationProfileSupportFiles,
        CatalogElementManufacturerImage = ManufacturerImage,
        /// <summary>
        /// Comes after CatalogElementManufacturerImage, which equals ManufacturerImage (4), so
        /// FovImage is 5 and the list ends with Library at 11.
        /// </summary>
        FovImage,
        WellKnownPath,
        InPackage,
        FileSystem,
        Project,
        Device,
        Library
    }
}
