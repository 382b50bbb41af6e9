/*
 * Helpers that test LicenseType values, including nullable ones, and produce localized text for
 * display.
 */
using System;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;

namespace ZenbeFen.FdiDtm.DeviceModelManagement.Licensing.Extensions
{
  internal static class LicenseTypeExtensions
  {
    public static bool IsLicensed(this LicenseType? licenseType)
    {
      // A nullable without a value counts as not licensed, so IsLicensed and the nullable
      // IsNotLicensed are exact opposites.
      return licenseType.HasValue && licenseType != LicenseType.NotLicensed;
    }

    public static bool IsNotLicensed(this LicenseType? licenseType)
    {
      return !licenseType.HasValue || licenseType == LicenseType.NotLicensed;
    }

    public static bool IsNotLicensed(this LicenseType licenseType)
    {
      return licenseType == LicenseType.NotLicensed;
    }

    public static string LicenseTypeLoc(this LicenseType licenseType, ILocalizer alize)
    {
      switch (licenseType)
      {
        case LicenseType.Licensed:
          // Licensed produces no text. Any value other than the two handled ones throws.
          return string.Empty;
        case LicenseType.NotLicensed:
          return "Not licensed".Loc(alize);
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
        case LicenseType.NotLicensed:
          // Example: NotLicensed gives " (Not licensed)" in localized form. The leading space lets
          // the result be appended directly to a name, while Licensed appends nothing.
          return $" ({LicenseTypeLoc(licenseType, alize)})";
        default:
          throw new ArgumentOutOfRangeException(nameof(licenseType));
      }
    }
  }
}
