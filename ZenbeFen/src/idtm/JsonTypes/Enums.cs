namespace ZenbeFen.idtm.JsonTypes
{
    /// <summary>
    /// The lowercase name is kept as it stands, since callers refer to the type by this exact name.
    /// Undefined is the default value. Integer values follow member order, so new codes go at the
    /// end if numeric codes are read from the JSON output.
    /// </summary>
    public enum errorId
    {
        Undefined,

        ErrorCollectingPackageLocations,

        DatabaseError,

        DatabaseDoesNotContainAnyDeviceTypes,

        ListOfDeviceTypesToRemoveNotSpecified,

        /// <summary>
        /// Marks messages that are informational rather than failures, even though it sits among
        /// the error codes.
        /// </summary>
        Info,

        CannotReadPackage,

        /// <summary>
        /// Error deploying to catalog
        /// </summary>
        ErrorDeployingToCatalog,

        /// <summary>
        /// Error reading package from catalog, package not valid
        /// </summary>
        PackageReadingErrorPackageNotValid,

        /// <summary>
        /// Package does not contain device types
        /// </summary>
        PackageDoesNotContainDeviceTypes,

        /// <summary>
        /// Communication protocol not found
        /// </summary>
        CommunicationProtocolNotFound,

        /// <summary>
        /// Folder or file path not found
        /// </summary>
        PathNotFound,

        /// <summary>
        /// Unsupported FDI technology major version
        /// </summary>
        UnsupportedFdiTechnologyVersionMajor,

        /// <summary>
        /// Unsupported FDI technology version
        /// </summary>
        UnsupportedFdiTechnologyVersion,

        /// <summary>
        /// Cannot parse FDI technology version
        /// </summary>
        CannotParseFdiTechnologyVersion,

        /// <summary>
        /// Device revision list is empty
        /// </summary>
        DeviceRevisionListIsEmpty,

        /// <summary>
        /// Failed to add package to UserPackages folder
        /// </summary>
        FailedToAddPackageToUserPackages,

        /// <summary>
        /// Error getting EDD GUID version
        /// </summary>
        ErrorGettingEddGuidVersion,

        /// <summary>
        /// Upgrade failed, device type already present in catalog
        /// </summary>
        UpgradeFailedDeviceTypeAlreadyPresent,

        /// <summary>
        /// Not a valid device type identifier
        /// </summary>
        NotValidDeviceTypeIdentifier,

        /// <summary>
        /// Not found in database
        /// </summary>
        NotFoundInDatabase,

        /// <summary>
        /// Device type is in use
        /// </summary>
        DeviceTypeInUse,

        /// <summary>
        /// Error deletion from catalog
        /// </summary>
        ErrorDeletionFromCatalog,

        /// <summary>
        /// Error getting UIP list from database
        /// </summary>
        ErrorGettingUipListFromDatabase,

        /// <summary>
        /// Folder UserPackages not found
        /// </summary>
        FolderUserPackagesNotFound,

        /// <summary>
        /// Failed to remove package from UserPackages folder
        /// </summary>
        FailedToRemovePackageFromUserPackages,

        /// <summary>
        /// Read-only attribute detected and removed
        /// </summary>
        ReadonlyAttributeDetectedAndRemoved,
    }

    /// <summary>
    /// Ordered from most to least severe, so a numeric comparison such as level &lt;= Warn picks
    /// out errors and warnings. Reordering the members would change which messages pass such a
    /// threshold.
    /// </summary>
    public enum LogLevel
    {
        Error,

        Warn,

        Info,

        Debug
    }
}
