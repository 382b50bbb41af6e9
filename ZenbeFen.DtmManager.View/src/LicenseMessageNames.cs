/*
 * Keys for license list changes, loading, filtering, and the import and dropped-license views.
 */
using System;

namespace ZenbeFen.DtmManager.View
{
    internal static class LicenseMessageNames
    {
        public const String LicensesContentChanged = "LicensesContentChanged";
        public const String LicensesContentLoaded = "LicensesContentLoaded";

        public const String FilterLicensesChanged = "FilterLicensesChanged";
        public const String LicensesContentFiltered = "LicensesContentFiltered";

        public const String CloseImportLicensesView = "CloseImportLicensesView";
        public const String ShowImportLicensesView = "ShowImportLicensesView";
        /// <summary>
        /// The value ends in Licenses though the field ends in License; anything matching the
        /// string must use the value.
        /// </summary>
        public const String ShowDroppedLicenseView = "ShowDroppedLicensesView";
    }
}
