/*
 * Plain property bag with no behavior; ManufacturerCode and idProtocol are integers next to the
 * integer key, and name, contact and URL are strings.
 */
namespace ZenbeFen.idtm.Database
{
    /// <summary>
    /// Represents rows in the "ManufacturerName" table.
    /// </summary>
    internal sealed class DbDeviceManufacturer
    {
        public int idManufacturer { get; set; }

        public int ManufacturerCode { get; set; }

        public int idProtocol { get; set; }

        public string ManufacturerName { get; set; }

        public string ManufacturerContact { get; set; }

        public string ManufacturerUrl { get; set; }
    }
}
