/*
 * Holds one interface row; idDeviceType is filled only by GetDeviceTypes, which groups on it.
 */
using ZenbeFen.FdiDtm.ManagerData.Queries;

namespace ZenbeFen.FdiDtm.ManagerData.Queries
{
    internal sealed class DbCommunicationInterface
    {
        public int idDeviceType { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }
    }
}
