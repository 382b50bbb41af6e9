/*
 * Extends ILocator to resolve a destination against a deployment location.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    public interface ICatalogLocator : ILocator
    {
        string ResolveLocation(string deploymentLocation, string destination);
    }
}
