/*
 * Maps UIPs to deployment folders named <guid>_v<version> under the storage root and checks
 * whether such folders are locked. Both GetNewLocation overloads build the same name, one from
 * device-type data and one from a database record.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZenbeFen.iDtm.Database.DbTypes;

namespace ZenbeFen.iDtm.CatalogManagement;

[ExcludeFromCodeCoverage]
internal class UipStorage : BaseStorage
{
    public UipStorage(string location)
        : base(location)
    {
    }


    public LocationInfo GetNewLocation(DeviceTypeSet.Uip uip)
    {
        string locationName = GetUipLocationName(uip.Id, uip.Version.ToString());
        string locationPath = PackagePathUtility.Combine(Location, locationName);
        return new LocationInfo
        {
            LocationPath = locationPath,
            LocationName = locationName
        };
    }

    public LocationInfo GetNewLocation(DbUipInformation uip)
    {
        string locationName = GetUipLocationName(uip.UipGuid, uip.UipVersion);
        string locationPath = PackagePathUtility.Combine(Location, locationName);
        return new LocationInfo
        {
            LocationPath = locationPath,
            LocationName = locationName
        };
    }

    /// <summary>
    /// Returns true as soon as one folder has a file that cannot be opened; each string is used
    /// directly as a folder name under the root.
    /// </summary>
    public bool IsUipDeploymentLocked(IEnumerable<string> guids)
    {
        return guids.Any(IsLocationLocked);
    }

    /// <summary>
    /// For example, GUID abc and version 1.2 give abc_v1.2.
    /// </summary>
    private string GetUipLocationName(string uipGuid, string version) => uipGuid + "_v" + version;

}
