/*
 * Fixed English texts for conditions found while checking a package for import: version conflicts,
 * unsupported content or protocols, a corrupted structure or catalog, missing parts, signature and
 * certificate problems, and packages still in use. All members are const strings, so the compiler
 * copies each value into every assembly that references it, and those assemblies must be rebuilt
 * to pick up a changed text.
 */
namespace ZenbeFen.DtmManager.Infrastructure
{
    public static class ConflictMessageNames
    {
        /// <summary>
        /// Two version cases: this one when a newer version is already present, the next when the
        /// package replaces an earlier version.
        /// </summary>
        public const string NewerVersionOfPackageIsAlreadyImported = "A newer version of the FDI Package is already present";
        public const string UpgradePackage = "The package upgrades a previous version of the package";
        public const string UIPIsNotAvailableForWorkstation = "The package contains a UIP which is not available for the workstation";
        public const string PackageIsNotSupported = "The package is not supported";
        public const string PackageVersionCouldNotBeDetermined = "The package version could not be determined";
        public const string FileStructureOfPackageIsCorrupted = "The file structure of the package is corrupted";
        public const string CatalogXmlIsBroken = "The catalog.xml is broken";
        public const string TokenizedDDIsMissing = "The tokenized DD is missing";
        public const string MultipleDeviceTypesPerPackageAreNotSupported = "Sorry but multiple device types included in an FDI Package are not supported";
        public const string PackageIsBrokenAndMissesDeviceRevision = "The package is broken and misses the device revision";
        public const string NotAllRevisionsFromPackageAreAvailable = "Not all revisions from the package are available";
        public const string DeviceTypeCodeOfPackageIsInvalid = "The device type code of the package is invalid";
        public const string NotAllBusProtocolsAreSupported = "Not all communication protocols included in the FDI Package are supported";
        /// <summary>
        /// Both technology-version texts end with a parenthesised pointer to check for updates; the
        /// first covers an unsupported version, the second one newer than what is installed.
        /// </summary>
        public const string FdiVersionIsNotSupported = "The FDI Technology Version referenced in the FDI Package is not supported by the currently installed iDTM-FDI (check for updates on bralatia.com)";
        public const string PackageWasDevelopedForANewerFdiVersion = "The package was developed for a newer FDI Technology Version than supported by the currently installed iDTM-FDI (check for updates on bralatia.com)";
        public const string SomeReferencedAttachmentsAreMissingInPackage = "Sorry but some referenced attachments are missing in the FDI Package";
        public const string PackageMissesAnUIP = "The package misses an UIP";
        public const string PackageContainsUnequalBinaries = "The package contains unequal binaries";
        public const string PackageIsAlreadyImported = "The package is already imported";
        /// <summary>
        /// Unlike the others this text ends with a colon and a space, so any text appended to it
        /// follows the separator directly.
        /// </summary>
        public const string DeviceTypeIsAlreadyPresentFromOtherPackage = "The FDI Package replaces a previously imported FDI Package as it contains the same device type: ";
        public const string MismatchUipLocation = "The package contains a broken UIP which cannot be executed";
        /// <summary>
        /// This and the next five texts concern where the package comes from: a source that cannot
        /// be validated, an invalid signature, both an unvalidated source and a missing
        /// certificate, and a registration certificate that is missing, unsigned or badly signed.
        /// </summary>
        public const string UnknownPackageSource = "The package source could not be validated";
        public const string SignatureIsInvalid = "Signature is invalid";
        public const string SignatureAndRegistrationCertInvalid = "The package source could not be validated and the registration certficate is missing";
        public const string RegistrationCertMissing = "Registration certificate missing";
        public const string RegistrationCertNotSigned = "Registration certificate not signed";
        public const string RegistrationCertInvalidSignature = "Registration certificate has invalid signature";
        /// <summary>
        /// The two in-use texts differ in scope: the whole package, or only the parts an upgrade
        /// would replace.
        /// </summary>
        public const string PackageIsCurrentlyInUse = "The package is currently in use by some DTM instance";
        public const string PackagePartsAreCurrentlyInUse = "Parts of the package that will be upgraded are currently in use by some DTM instance";
    }
}
