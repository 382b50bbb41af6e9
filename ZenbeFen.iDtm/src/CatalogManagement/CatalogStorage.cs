/*
 * Adds nothing to BaseStorage; it only passes its root folder through.
 */
namespace ZenbeFen.iDtm.CatalogManagement
{
    internal class CatalogStorage : BaseStorage
    {
        public CatalogStorage(string location)
            : base(location)
        {
        }
    }
}
