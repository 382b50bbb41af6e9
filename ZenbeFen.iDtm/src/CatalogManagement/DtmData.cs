/*
 * Derives the fixed set of paths under one data folder and prepares database engine settings for
 * the database folder. The constructor creates the user packages folder when it is missing, so
 * construction touches the file system. The other paths are only computed.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using ZenbeFen.iDtm.Database;

namespace ZenbeFen.iDtm.CatalogManagement;

[ExcludeFromCodeCoverage]
public class DtmData
{
    public readonly string DataFolder;
    public readonly string Database;
    public readonly string Catalog;
    public readonly string ProductSettings;
    public readonly string UiPs;
    public readonly string UserPackages;

    public DbEngineSettings DbEngineSettings;

    public DtmData(string dtmDataFolder)
    {
        DataFolder = dtmDataFolder;

        // The database sits in a fixed subfolder of Core, and this path is what DbEngineSettings
        // receives.
        Database = Path.Combine(DataFolder, CatalogConstants.Folders.Core, "6DDCA934-6119-443A-B5F9-FE5DBE0DFF08");
        Catalog = Path.Combine(DataFolder, CatalogConstants.Folders.Catalog);
        ProductSettings = Path.Combine(DataFolder, "ProductSettings.idtml");
        UiPs = Path.Combine(DataFolder, CatalogConstants.Folders.UIPs);
        UserPackages = Path.Combine(DataFolder, CatalogConstants.Folders.UserPackages);
        if (!Directory.Exists(UserPackages))
        {
            Directory.CreateDirectory(UserPackages);
        }

        DbEngineSettings = new DbEngineSettings(Database);
    }
}
