using System.IO;
using ZenbeFen.idtm.Database;

namespace ZenbeFen.idtm.CatalogManagement
{
    /// <summary>
    /// Provides the properties to access the database and catalog/UIP folders.
    /// </summary> 
    public class DtmData
    {
        /// <summary>
        /// The main data folder.
        /// </summary>
        public readonly string DataFolder;
        
        /// <summary>
        /// The path to the database.
        /// </summary>
        public readonly string Database;
        
        /// <summary>
        /// The path to the catalog folder holding the imported packages.
        /// </summary>
        public readonly string Catalog;

        /// <summary>
        /// The path to the UIP folder holding the extracted UIPs.
        /// </summary>
        public readonly string UiPs;
        
        /// <summary>
        /// The path to the userPackages folder holding the customer's packages.
        /// </summary>
        public readonly string UserPackages;

        public DbEngineSettings DbEngineSettings;

        /// <summary>
        /// Creates a new instance of the DtmData class.
        /// </summary>
        /// <param name="dtmDataFolder"></param>
        public DtmData(string dtmDataFolder)
        {
            // Every other path is derived from the data folder; nothing here checks that it
            // exists.
            DataFolder = dtmDataFolder;
            // The database file sits in the Core subfolder under a fixed name taken from
            // DatabaseConstants.
            Database = Path.Combine(DataFolder, CatalogConstants.Folders.Core, FdiDtm.Common.DatabaseConstants.DatabaseName);
            Catalog = Path.Combine(DataFolder, CatalogConstants.Folders.Catalog);
            UiPs = Path.Combine(DataFolder, CatalogConstants.Folders.UIPs);
            UserPackages = Path.Combine(DataFolder, CatalogConstants.Folders.UserPackages);
            // Only the UserPackages folder is created here; Core, Catalog and UIPs are expected to
            // exist or be created elsewhere.
            if (!Directory.Exists(UserPackages))
            {
                Directory.CreateDirectory(UserPackages);
            }
            DbEngineSettings = new DbEngineSettings(Database);
        }
    }
}
