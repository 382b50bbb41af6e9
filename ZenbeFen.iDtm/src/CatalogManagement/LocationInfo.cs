/*
 * Pairs a deployment folder name with its full path. The factory names each location with a new
 * upper-case GUID under the catalog folder, so every call yields a different location.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace ZenbeFen.iDtm.CatalogManagement;

[ExcludeFromCodeCoverage]
public sealed class LocationInfo
{
    public string LocationName { get; set; }
    public string LocationPath { get; set; }

    public static LocationInfo GetNewDeploymentLocation(DtmData dtmData)
    {
        var locationName = Guid.NewGuid().ToString().ToUpper(CultureInfo.InvariantCulture);
        var locationPath = PackagePathUtility.Combine(dtmData.Catalog, locationName);
        var result = new LocationInfo { LocationName = locationName, LocationPath = locationPath };
        return result;
    }
}
