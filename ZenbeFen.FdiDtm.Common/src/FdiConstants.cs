/*
 * Shared folder and file names as constants: the DTM data, core, catalog, UIP repository and
 * package instance folders, plus the icon file name.
 */
using System.Xml.Schema;

namespace ZenbeFen.FdiDtm.Common
{
  public static class FdiConstants
  {
    public const string DtmDataFolderName = "iDTM-Products";
    public const string DtmCoreFolderName = "Core";
    public const string DtmCatalogFolderName = "Catalog";
    public const string UipRepositoryFolderName = "UIPs";
    public const string PackageInstancesFolderName = "Instances";
    public const string IconFileName = "Dtm.ico";
  }
}
