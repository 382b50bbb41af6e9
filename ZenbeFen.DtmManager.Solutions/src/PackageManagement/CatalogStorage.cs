/*
 * Hands out fresh, uniquely named catalog folders beneath the root that the supplied locator
 * reports.
 */
using ZenbeFen.DtmManager.Infrastructure;
using ZenbeFen.DtmManager.Interfaces;
using System;
using System.Globalization;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    using FdiCatalog = FdiDtm.Common.Catalog;
    class CatalogStorage : BaseStorage
    {
        public CatalogStorage(ICatalogLocator locator)
            : base(locator)
        { }

        public LocationInfo GetNewLocation()
        {
            // An upper-cased GUID such as "3F2504E0-4F89-11D3-9A0C-0305E82C3301" makes a name
            // collision practically impossible, and the invariant culture keeps the upper-casing
            // independent of the current culture.
            var locationName = Guid.NewGuid().ToString().ToUpper(CultureInfo.InvariantCulture);
            var locationPath = PackagePathUtility.Combine(Locator.GetLocation(), locationName);
            return new LocationInfo { LocationName = locationName, LocationPath = locationPath };
        }
    }
}
