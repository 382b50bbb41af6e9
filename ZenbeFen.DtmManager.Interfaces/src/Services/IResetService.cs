/*
 * Exposes one asynchronous reset call with no arguments and no result.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System.Threading.Tasks;

    public interface IResetService
    {
        Task ResetAsync();
    }
}
