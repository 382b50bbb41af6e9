/*
 * How an instance came to exist; NotYetDetected is the default value 0.
 */
namespace ZenbeFen.DtmAdapter.Managers.LifetimeManagement
{
    internal enum CreationMode
    {
        NotYetDetected,
        CreatedNew,
        LoadedFromPersistence,
        LoadingFromPersistenceFailed,
        LoadedFromPersistenceNotFoundInCatalog
    }
}
