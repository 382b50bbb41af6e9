/*
 * Holds one revision row; idDeviceType stays 0 when it is loaded by GetDeviceType.
 */
using ZenbeFen.FdiDtm.ManagerData.Queries;

namespace ZenbeFen.FdiDtm.ManagerData.Queries
{
    internal sealed class DbDeviceRevision
    {
        public int idDeviceType { get; set; }

        public string DeviceRevision { get; set; }
    }
}
