/*
 * Flags that describe the outcome of parsing a licence file. Each value is its own bit, so several
 * results can be combined in one status.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System;

    [Flags]
    public enum LicenseParseStatus
    {
        /// <summary>
        /// No member is 0, so a default status matches no name.
        /// </summary>
        ParsedOk = 1,

        FileIsBroken = 2,

        DtmElementIsInvalid = 4,

        DeviceTypeSignatureIsInvalid = 8,

        SomeDeviceTypesAreInvalid = 16,

        SomeManufacturersAreInvalid = 32,

        UnsupportedSchemaVersion = 64,

        MissingSchemaVersion = 128,

        MissingVersion = 256,

        // Names the licence reader and service use.
        LicenseFileValid = ParsedOk,
        /// <summary>
        /// The LicenseFile names reuse the same bits. For example,
        /// LicenseFileContainsInvalidDeviceType is 16, and combining it with ParsedOk gives 17.
        /// </summary>
        LicenseFileInvalid = FileIsBroken,
        LicenseFileInvalidVersionMissing = MissingVersion,
        LicenseFileInvalidSchemaVersionMissing = MissingSchemaVersion,
        LicenseFileInvalidSchemaVersionNotSupported = UnsupportedSchemaVersion,
        LicenseFileContainsInvalidManufacturer = SomeManufacturersAreInvalid,
        LicenseFileContainsInvalidDeviceType = SomeDeviceTypesAreInvalid,
        LicenseFileContainsDeviceTypesWithInvalidSignature = DeviceTypeSignatureIsInvalid
    }
}
