/*
 * Derives a catalog folder path as a sibling of the database's folder, caches it on first use, and
 * builds deployment target paths beneath it.
 */
using ZenbeFen.DtmManager.Interfaces;
using System.IO;

namespace ZenbeFen.DtmManager.Solutions.Services
{
    class CatalogLocator : ICatalogLocator
    {
        private string _Location;
        private readonly IDatabaseLocator _DatabaseLocator;

        public CatalogLocator(IDatabaseLocator databaseLocator)
        {
            _DatabaseLocator = databaseLocator;
        }

        public string GetLocation()
        {
            // The path is computed once per instance, so later calls return the cached value even
            // if the database locator would now report another location.
            if (_Location != null)
                return _Location;

            var dbLocation = Path.GetDirectoryName(_DatabaseLocator.GetLocation());
            // At a drive root Parent is null and the database folder itself is used; e.g.
            // C:\Data\App\db.sqlite gives C:\Data\Catalog.
            var parentDirectory = new DirectoryInfo(dbLocation).Parent ?? new DirectoryInfo(dbLocation); 
            _Location = Path.Combine(parentDirectory.FullName, "Catalog");
            return _Location;
        }

        public string ResolveLocation(string deploymentLocation, string destination)
        {
            var context = GetLocation();
            if (string.IsNullOrEmpty(destination))
            {
                return context;
            }
            context = Path.Combine(context, deploymentLocation);
            // Leading separators are trimmed because Path.Combine returns a rooted second argument
            // on its own, which would drop the catalog and deployment prefix.
            destination = destination.Replace("/", "\\").TrimStart('\\');
            return Path.Combine(context, destination);
        }
    }
}
