/*
 * Row contract: every IIdAware is an IQueryResult exposing a settable long Id.
 */
using ZenbeFen.DtmManager.Interfaces.Repositories;

namespace ZenbeFen.DtmManager.Interfaces.DataBaseStructure
{
    public interface IIdAware : IQueryResult
    {
        long Id { get; set; }
    }
}
