/*
 * A disposable unit of work that is ended by Commit or Rollback.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    using System;

    public interface IUnitOfWork : IDisposable
    {
        void Rollback();

        void Commit();
    }
}
