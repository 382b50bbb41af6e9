/*
 * Repository for the Protocol table that adds a lookup by protocol name.
 */
using System.Data;
using System.Linq;
using ZenbeFen.DtmManager.DataAccess.Repositories.BaseRepositories;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.DataAccess.Repositories
{
    public class ProtocolRepository : GenericRepositoryBase<Protocol.Columns>, IProtocolRepository
    {
        public ProtocolRepository(IDbConnection connection, IDbTransaction transaction)
            : base(connection, transaction, Protocol.TableName)
        {
        }

        public Protocol.Columns FindProtocolByName(string protocolName)
        {
            // The predicate goes through Find, so QueryGenerator builds the SQL; the first match
            // is returned, or the default when no protocol has that name.
            return
                this.Find(protocol => protocol.ProtocolName == protocolName)
                    .FirstOrDefault();
        }
    }
}
