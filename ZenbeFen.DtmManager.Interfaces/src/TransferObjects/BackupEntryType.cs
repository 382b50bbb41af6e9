/*
 * Kinds of backup entries, followed by names for session file entries.
 */
namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
    public enum BackupEntryType
    {
        Database,

        UipsStorage,

        BralaTiasStorage,

        Uips,

        BralaTias,

        Licenses,

        // Entries of a session file.
        DataBase = Database,
        UipStorage = UipsStorage,
        CatalogStorage = BralaTiasStorage,
        /// <summary>
        /// CatalogPath is 6 and UipRepositoryPath is 7. The other aliases reuse earlier values; for
        /// example, Package is 1, like UipsStorage.
        /// </summary>
        CatalogPath = 6,
        UipRepositoryPath,
        LicenseDeviceTypeStorage = 8,
        DevicePkgs = CatalogStorage,
        Package = UipStorage,
        LicenseInfo = LicenseDeviceTypeStorage
    }
}
