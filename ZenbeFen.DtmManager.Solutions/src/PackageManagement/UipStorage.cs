using ZenbeFen.DtmManager.Interfaces;
using static ZenbeFen.DtmManager.Interfaces.DataObjects.DataContainer.DeviceTypeSet;

namespace ZenbeFen.DtmManager.Solutions.PackageManagement
{
    /// <summary>
    /// The UIP storage: each UIP is deployed to a folder named after its id.
    /// </summary>
    internal class UipStorage : BaseStorage
    {
        public UipStorage(IUipRepositoryLocator locator)
            : base(locator)
        {
        }

        public LocationInfo GetNewLocation(Uip uip)
        {
            var uipPath = PackagePathUtility.Combine(Locator.GetLocation(), uip.Id);
            return new LocationInfo { LocationPath = uipPath, LocationName = uip.Id };
        }

        /// <summary>
        /// The folder of an already deployed UIP: the same name as a new one gets.
        /// </summary>
        public LocationInfo GetExistingLocation(Uip uip)
        {
            return GetNewLocation(uip);
        }
    }
}
