/*
 * Like IDbCommand but returns a T; covariant in T.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    using System.Data;

    public interface IDbQuery<out T>
    {
        T Execute(IDbConnection connection, IDbTransaction transaction = null);
    }
}
