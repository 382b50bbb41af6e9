/*
 * Two shared constants: a relative catalog.xml path and the value 0 for an invalid license device
 * type id.
 */
namespace ZenbeFen.DtmManager.Solutions
{
    public static class Constants
    {
        public const string CatalogXmlRelativePath = @"fdipackage\catalog.xml";

        public const int InvalidIdLicenseDeviceType = 0;
    }
}
