/*
 * Turns the DataBaseOption flags and the locator's path into an SQLite connection string by
 * testing the ReadOnly and UsePassword bits; for example, ReadOnly | UsePassword sets both
 * booleans to true before they are passed to DatabaseConnectionStringProvider.
 */
using ZenbeFen.FdiDtm.Common;
using ZenbeFen.DtmManager.Interfaces;


namespace ZenbeFen.DtmManager.DataAccess
{
    internal class DefaultConnectionStringProvider : IConnectionStringProvider
    {
        public string GetConnectionString(IDatabaseLocator locator, DataBaseOption option = DataBaseOption.Defaults)
        {
            var readOnly = (option & DataBaseOption.ReadOnly) != 0;
            var usePassword = (option & DataBaseOption.UsePassword) != 0;

            var databasePath = locator.GetLocation();

            return DatabaseConnectionStringProvider.GetConnectionString(readOnly, usePassword, databasePath);
        }
    }
}
