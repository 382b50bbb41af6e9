/*
 * File formats a catalog document can have; PNG is zero, XML five.
 */
namespace ZenbeFen.iDtm.CatalogManagement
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
