using System;
using System.IO;

namespace ZenbeFen.idtm.CatalogManagement
{
    /// <summary>
    /// This class contains catalogPath and deviceType folder names.
    /// </summary>
    public static class CatalogConstants
    {
        /// <summary>
        /// File name holding the md5 of the package.
        /// </summary>
        public const string FilePackageMd5 = "Package.md5";

        /// <summary>
        /// The folder containing files to be included into UIP.
        /// </summary>
        public const string FolderFdiPackageAttachments = @"fdiPackage\attachments";

        /// <summary>
        /// The folder containing files for the ECF package methods.
        /// </summary>
        public const string FolderFdiPackageRels = @"fdiPackage\_rels";

        /// <summary>
        /// The file name of the catalog.xml file.
        /// </summary>
        public const string FileFdiPackageCatalogXml = @"fdiPackage\catalog.xml";

        /// <summary>
        /// Get the default base path from current path.
        /// Use this method instead if "LocalApplicationData" for software which run under DomainUser.
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultBasePath()
        {
            // The returned path mirrors the last two folders of the assembly location under the
            // common application data folder.
            var asm = typeof(CatalogConstants).Assembly;
            // Example: an assembly in C:\Prog\Vendor\Dtm gives root "Vendor" and currentDir "Dtm",
            // so the result is CommonApplicationData\iDTM-Products\Vendor\Dtm.
            var di = new FileInfo(asm.Location).Directory;
            var currentDir = di.Name;
            // Parent is null for an assembly at a drive root, and this line then throws.
            var root = di.Parent.Name;
            // CommonApplicationData is shared by all users, unlike LocalApplicationData, which
            // differs per account.
            var commonAppData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var basePath = Path.Combine(commonAppData,
                Folders.DtmProducts, root, currentDir);
            return basePath;
        }

        /// <summary>
        /// Location of folders.
        /// </summary>
        public static class Folders
        {
            /// <summary>
            /// Core database folder.
            /// </summary>
            public const string Core = "Core";

            /// <summary>
            /// Catalog root directory.
            /// </summary>
            public const string Catalog = "Catalog";

            /// <summary>
            /// UIP root directory.
            /// </summary>
            public const string UIPs = "UIPs";

            /// <summary>
            /// The location of the user packages.
            /// </summary>
            public const string UserPackages = "UserPackages";

            /// <summary>
            /// Location of idtm products
            /// </summary>
            public const string DtmProducts = "iDTM-Products";

            /// <summary>
            /// The edd directory within the fdi package.
            /// </summary>
            public const string Edd = "edd";

            /// <summary>
            /// The location of the fdi package.
            /// </summary>
            public const string FdiPackage = "fdiPackage";

            /// <summary>
            /// The location of the fdi edd directory.
            /// </summary>
            public const string FdiPackageEdd = @"fdiPackage\edd";
        }
    }
}
