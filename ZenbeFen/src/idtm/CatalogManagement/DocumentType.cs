/*
 * Document file formats the catalog handles, one member per format.
 */
namespace ZenbeFen.idtm.CatalogManagement
{
    public enum DocumentType
    {
        PNG,
        BMP,
        PDF,
        TXT,
        GSD,
        XML
    }
}
