/*
 * Row class for the second result set of GetDeviceTypes, filled by Dapper through matching column
 * names; only idDeviceType, CommunicationProfileName and Version are selected there.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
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
