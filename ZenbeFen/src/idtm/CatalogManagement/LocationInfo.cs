using System;
using System.Globalization;

namespace ZenbeFen.idtm.CatalogManagement
{
    /// <summary>
    /// Provides the name and path of a location, including catalog and UIP.
    /// </summary>
    public sealed class LocationInfo
    {
        /// <summary>
        /// Creates a new LocationInfo instance for a new catalog location.
        /// </summary>
        /// <param name="dtmData">The DtmData instance.</param>
        /// <returns></returns>
        public static LocationInfo GetNewDeploymentLocation(DtmData dtmData)
        {
            // Upper-cased invariant GUID text keeps folder names stable regardless of the current
            // culture, and each call yields a fresh, unique location.
            string locationName = Guid.NewGuid().ToString().ToUpper(CultureInfo.InvariantCulture);
            
            // Produces Catalog\<GUID>; the folder itself is not created here.
            var locationDestination = PackagePathUtility.Combine(dtmData.Catalog, locationName);

            LocationInfo locationInfo = new LocationInfo
            {
                LocationName = locationName,
                LocationPath = locationDestination
            };
            return locationInfo;
        }

        /// <summary>
        /// Gets or sets the location name.
        /// </summary>
        public string LocationName { get; set; }

        /// <summary>
        /// Gets or sets the location path.
        /// </summary>
        public string LocationPath { get; set; }
    }
}
