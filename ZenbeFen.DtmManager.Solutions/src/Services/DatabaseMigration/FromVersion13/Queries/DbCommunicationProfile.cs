/*
 * Holds one communication profile row, its id, protocol id and name, in settable properties
 * matched to columns by name.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude = true)]
    internal sealed class DbCommunicationProfile
    {
        public int idCommunicationProfile { get; set; }

        public int idProtocol { get; set; }

        public string CommunicationProfileName { get; set; }
    }
}
