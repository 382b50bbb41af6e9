namespace ZenbeFen.DtmManager.Interfaces.TransferObjects
{
    /// <summary>
    /// Kinds of status messages, with severities and further messages appended.
    /// </summary>
    public enum StatusMessageType
    {
        Unknown = 0,

        PackagesImported,

        LicensesImported,

        PackageImportFailed,

        LicenseImportFailed,

        LicensePreImportFailed,

        LicenseParsingWarnings,

        PackageRemoved,

        NotMaintainedDeviceType,

        WildCardUsed,

        UnlistedDeviceTypes,

        ConfigureUipSettings,

        SessionImported,

        CompatibilityWithFdiIsNotGuaranteed,

        // Severities and messages of the status bar.
        Success,
        /// <summary>
        /// Success continues after CompatibilityWithFdiIsNotGuaranteed (13) as 14, and the
        /// severities end at FatalError = 17. NoRegistrationCert = 18 therefore follows without
        /// overlap, and the next three take 19 to 21.
        /// </summary>
        Warning,
        Error,
        FatalError,
        /// <summary>
        /// LicenseImported is another name for LicensesImported, which is 2.
        /// </summary>
        LicenseImported = LicensesImported,
        NoRegistrationCert = 18,
        UIPNotAvailable,
        ImportUpdateDeviceCatalog,
        ImportedListedOnBralaTia
    }
}
