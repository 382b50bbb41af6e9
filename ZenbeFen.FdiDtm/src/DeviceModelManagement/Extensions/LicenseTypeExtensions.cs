/*
 * Maps license states to yes/no checks and to display text. The nullable overloads count a missing
 * value as not licensed, so callers can test an absent state without a null check, while the plain
 * overloads compare directly. LicenseTypeLoc picks a label for each state and passes it through
 * Loc with the given localizer. ToSuffixString builds on it to append that label in brackets,
 * leaving a licensed item with no suffix.
 */
using System;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;

namespace ZenbeFen.FdiDtm.DeviceModelManagement.Extensions
{
    internal static class LicenseTypeExtensions
    {
        public static bool IsLicensed(this LicenseType? licenseType) =>
            licenseType != null && licenseType != LicenseType.NotLicensed;

        public static bool IsNotLicensed(this LicenseType? licenseType) =>
            licenseType == null || licenseType == LicenseType.NotLicensed;

        public static bool IsWildcard(this LicenseType? licenseType) =>
            licenseType != null && licenseType == LicenseType.Wildcard;

        public static bool IsNotMaintained(this LicenseType? licenseType) =>
            licenseType != null && licenseType == LicenseType.LicensedNotMaintained;

        /// <summary>
        /// True for Licensed, LicensedNotMaintained and Wildcard alike, so a wildcard or
        /// unmaintained entry counts as licensed.
        /// </summary>
        public static bool IsLicensed(this LicenseType licenseType) =>
            licenseType != LicenseType.NotLicensed;

        public static bool IsNotLicensed(this LicenseType licenseType) =>
            licenseType == LicenseType.NotLicensed;

        public static bool IsWildcard(this LicenseType licenseType) =>
            licenseType == LicenseType.Wildcard;

        public static bool IsNotMaintained(this LicenseType licenseType) =>
            licenseType == LicenseType.LicensedNotMaintained;

        /// <summary>
        /// Licensed yields an empty string rather than a label; any value outside the four members,
        /// such as a cast integer, throws ArgumentOutOfRangeException.
        /// </summary>
        public static string LicenseTypeLoc(this LicenseType licenseType, ILocalizer alize)
        {
            switch (licenseType)
            {
                case LicenseType.NotLicensed:
                    return "Not licensed".Loc(alize);
                case LicenseType.Wildcard:
                    return "Wildcard".Loc(alize);
                case LicenseType.LicensedNotMaintained:
                    return "Not maintained".Loc(alize);
                case LicenseType.Licensed:
                    return string.Empty;
                default:
                    throw new ArgumentOutOfRangeException(nameof(licenseType));
            }
        }

        public static string ToSuffixString(this LicenseType licenseType, ILocalizer alize)
        {
            switch (licenseType)
            {
                case LicenseType.Licensed:
                    return string.Empty;
                case LicenseType.LicensedNotMaintained:
                case LicenseType.Wildcard:
                case LicenseType.NotLicensed:
                    // Example: Wildcard gives a space, an opening bracket, the Loc result for
                    // Wildcard and a closing bracket, ready to append after a name.
                    return " (" + licenseType.LicenseTypeLoc(alize) + ")";
                default:
                    throw new ArgumentOutOfRangeException(nameof(licenseType));
            }
        }
    }
}
