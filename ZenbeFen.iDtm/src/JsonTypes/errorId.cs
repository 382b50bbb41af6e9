/*
 * Numeric identifiers for the conditions the tool can report, covering package reading and
 * validation, catalog deployment and removal, database access, licensing, FDI version checks and
 * the UserPackages folder.
 */
namespace ZenbeFen.iDtm.JsonTypes
{
    public enum errorId
    {
        /// <summary>
        /// Every member has an explicit value, 0 through 31 without gaps, so reordering members
        /// leaves the numbers unchanged; Undefined at 0 is also the default of an unset field.
        /// </summary>
        Undefined = 0,
        ErrorCollectingPackageLocations = 1,
        DatabaseError = 2,
        DatabaseErrorWithDetails = 3,
        DatabaseDoesNotContainAnyDeviceTypes = 4,
        ListOfDeviceTypesToRemoveNotSpecified = 5,
        Info = 6,
        CannotReadPackage = 7,
        ErrorDeployingToCatalog = 8,
        PackageReadingErrorPackageNotValid = 9,
        PackageDoesNotContainDeviceTypes = 10,
        CommunicationProtocolNotFound = 11,
        PathNotFound = 12,
        UnsupportedFdiTechnologyVersionMajor = 13,
        UnsupportedFdiTechnologyVersion = 14,
        CannotParseFdiTechnologyVersion = 15,
        DeviceRevisionListIsEmpty = 16,
        FailedToAddPackageToUserPackages = 17,
        ErrorParsingProductSettings = 18,
        DeviceTypeNotLicensed = 19,
        ErrorGettingEddGuidVersion = 20,
        UpgradeFailedDeviceTypeAlreadyPresent = 21,
        NotValidDeviceTypeIdentifier = 22,
        NotFoundInDatabase = 23,
        DeviceTypeInUse = 24,
        ErrorDeletionFromCatalog = 25,
        ErrorGettingUipListFromDatabase = 26,
        FolderUserPackagesNotFound = 27,
        FailedToRemovePackageFromUserPackages = 28,
        ReadonlyAttributeDetectedAndRemoved = 29,
        TableOptionModified = 30,
        CannotOpenDatabaseError = 31,
    }
}
