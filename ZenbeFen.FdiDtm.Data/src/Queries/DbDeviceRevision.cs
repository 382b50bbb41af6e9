/*
 * One revision string of a device type, grouped by idDeviceType.
 */
namespace ZenbeFen.FdiDtm.Data.Queries
{
    internal sealed class DbDeviceRevision
    {
        public int idDeviceType { get; set; }
        public string DeviceRevision { get; set; }
    }
}
