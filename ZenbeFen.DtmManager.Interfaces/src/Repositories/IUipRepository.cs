/*
 * Extends the generic Uip repository with one call that clears restriction, taking no row or id.
 */
namespace ZenbeFen.DtmManager.Interfaces.Repositories
{
    using TableRow = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.Uip.Columns;

    public interface IUipRepository : IGenericRepository<TableRow>
    {
        void ClearRestriction();
    }
}
