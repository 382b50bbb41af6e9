/*
 * Receives one row of the interface query in GetDeviceTypes: the owning idDeviceType, the
 * interface Version and the joined profile name. The rows are then grouped by idDeviceType onto
 * each device type.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbCommunicationInterface
    {
        public int idCommunicationInterface { get; set; }

        public int idDeviceType { get; set; }

        public int idCommunicationProfile { get; set; }

        public string Version { get; set; }

        public string CommunicationProfileName { get; set; }
    }
}
