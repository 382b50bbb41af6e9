/*
 * Row shape for a communication profile: its key, the key of its protocol and its name, each
 * mapped by property name.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbCommunicationProfile
    {
        public int idCommunicationProfile { get; set; }
        public int idProtocol { get; set; }
        public string CommunicationProfileName { get; set; }
    }
}
