/*
 * Keys for package list events and views: content changed, loaded and filtered, filter changed,
 * and show/close pairs for the import, locked and wildcard-locked views. Each value equals its
 * field name.
 */
using System;

namespace ZenbeFen.DtmManager.View
{
    internal static class PackageMessageNames
    {
        public const String PackagesContentChanged = "PackagesContentChanged";
        public const String PackagesContentLoaded = "PackagesContentLoaded";

        public const String PackagesContentFiltered = "PackagesContentFiltered";
        public const String FilterPackagesChanged = "FilterPackagesChanged";

        public const String CloseImportPackagesView = "CloseImportPackagesView";
        public const String ShowImportPackagesView = "ShowImportPackagesView";
        /// <summary>
        /// Unlike the import and locked views, this one has no close key here.
        /// </summary>
        public const String ShowDroppedPackagesView = "ShowDroppedPackagesView";

        public const String ShowPackageLockedView = "ShowPackageLockedView";
        public const String ClosePackageLockedView = "ClosePackageLockedView";
    
        public const String ShowWildcardPackageLockedView = "ShowWildcardPackageLockedView";
        public const String CloseWildcardPackageLockedView = "CloseWildcardPackageLockedView";
    }
}
