/*
 * Connection contract that IDbV10Engine extends: OpenConnection reports success as a bool.
 */
namespace ZenbeFen.DtmManager.Solutions.Services.DatabaseMigration
{
    interface IDbEngine
    {
        bool OpenConnection();

        void CloseConnection();
    }
}
