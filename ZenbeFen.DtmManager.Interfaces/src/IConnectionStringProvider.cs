/*
 * Builds a connection string from a database locator and DataBaseOption flags, Default when
 * omitted.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    using System.Security;

    public interface IConnectionStringProvider
    {
        string GetConnectionString(IDatabaseLocator databaseLocator, DataBaseOption option = DataBaseOption.Default);
    }
}
