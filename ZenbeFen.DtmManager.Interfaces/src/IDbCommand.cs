/*
 * Executes against a connection, with an optional transaction defaulting to null.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    using System.Data;

    public interface IDbCommand
    {
        void Execute(IDbConnection connection, IDbTransaction transaction = null);
    }
}
