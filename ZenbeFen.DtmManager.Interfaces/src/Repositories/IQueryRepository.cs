/*
 * Runs query objects whose generic type fixes the result type, and commands that return nothing.
 */
namespace ZenbeFen.DtmManager.Interfaces.Repositories
{
    using System.Data.Common;

    public interface IQueryRepository
    {
        T Query<T>(IDbQuery<T> query);

        void Execute(IDbCommand command);
    }
}
