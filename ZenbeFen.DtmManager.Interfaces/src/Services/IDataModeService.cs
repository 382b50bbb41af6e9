/*
 * Exposes one read-only flag, which IDataAccessService inherits.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    public interface IDataModeService
    {
        bool IsReadOnly { get; }
    }
}
