namespace ZenbeFen.idtm.CatalogManagement
{
    /// <summary>
    /// Provides the functionality for a UIP storage.
    /// </summary>
    class UipStorage : BaseStorage
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="location"></param>
        public UipStorage(string location)
            :base(location)
        {
        }

        /// <summary>
        /// Get a new location to place new UIP.
        /// </summary>
        /// <param name="uip"></param>
        /// <returns></returns>
        public LocationInfo GetNewLocation(DeviceTypeSet.Uip uip)
        {
            // The UIP id is used directly as the folder name, so two UIPs with the same id share
            // one location.
            var uipPath = PackagePathUtility.Combine(Location, uip.Id);
            return new LocationInfo { LocationPath = uipPath, LocationName = uip.Id };
        }
    }
}
