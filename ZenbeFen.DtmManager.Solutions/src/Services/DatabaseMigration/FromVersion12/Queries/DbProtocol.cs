/*
 * Maps one protocol row to its numeric id and protocol name.
 */
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion12.Queries
{
    [Obfuscation(Exclude = true)]
    public sealed class DbProtocol
    {
        public int idProtocol { get; set; }
 
        public string ProtocolName { get; set; }
    }
}
