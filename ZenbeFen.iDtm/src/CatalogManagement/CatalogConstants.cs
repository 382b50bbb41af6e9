/*
 * Holds the folder and file names that lay out catalog data, and derives the default data root
 * from where this assembly is installed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;

namespace ZenbeFen.iDtm.CatalogManagement;

[ExcludeFromCodeCoverage]
public static class CatalogConstants
{
    public static string GetDefaultBasePath()
    {
        var thisDllAssebmlyLocation = typeof(CatalogConstants).Assembly.Location;
        var appNameWithCompanyFolder = new FileInfo(thisDllAssebmlyLocation).Directory;
        var appName = appNameWithCompanyFolder.Name;
        // The two directory names above the assembly become the last two path parts, e.g. an
        // assembly in C:\Apps\Vendor\Tool gives <common application
        // data>\iDTM-Products\Vendor\Tool.
        var companyName = appNameWithCompanyFolder.Parent.Name;
        var documents = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        var folderName = Path.Combine(documents, "iDTM-Products", companyName, appName);
        return folderName;
    }

    public static class Folders
    {
        public const string Core = "Core";
        public const string Catalog = "Catalog";
        public const string UIPs = "UIPs";
        public const string UserPackages = "UserPackages";
        public const string DtmProducts = "iDTM-Products";

        public const string Edd = "edd";

        public const string FdiPackage = "fdiPackage";

        /// <summary>
        /// Nested relative paths use backslashes, so they match Windows separators when combined
        /// with Path.Combine.
        /// </summary>
        public const string FdiPackageEdd = "fdiPackage\\edd";
    }

    public const string FilePackageMd5 = "Package.md5";

    public const string FolderFdiPackageAttachments = "fdiPackage\\attachments";
    public const string FolderFdiPackageRels = "fdiPackage\\_rels";

    public const string FileFdiPackageCatalogXml = "fdiPackage\\catalog.xml";

}
