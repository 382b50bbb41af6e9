/*
 * Carries one protocol row as a pair of settable properties: the integer idProtocol and the
 * ProtocolName text.
 */
using ZenbeFen.FdiDtm.Common;
using System.Reflection;

namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration.FromVersion13.Queries
{
    [Obfuscation(Exclude = true)]
    public sealed class DbProtocol
    {
        public int idProtocol { get; set; }

        public string ProtocolName { get; set; }
    }
}
