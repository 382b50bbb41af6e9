/*
 * Adds to the generic Protocol repository a lookup of one row by protocol name.
 */
namespace ZenbeFen.DtmManager.Interfaces.Repositories
{
    using TableRow = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Protocol.Columns;

    public interface IProtocolRepository : IGenericRepository<TableRow>
    {
        TableRow FindProtocolByName(string protocolName);
    }
}
