/*
 * Gives access to the database facade, together with transaction control and connection password
 * calls, and inherits the read-only flag from IDataModeService.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using System;
    using System.Security;

    public interface IDataAccessService : IDataModeService
    {
        IDataBaseFacade DataBaseFacade { get; }

        void BeginTransaction();

        void Rollback();

        void SaveChanges();

        void DoInTransaction(Action action);

        void SetPassword(string password);

        void RemovePassword();

        void CloseConnection();
    }
}
