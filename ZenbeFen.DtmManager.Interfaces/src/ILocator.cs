/*
 * Base contract: reports a location as a string.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    public interface ILocator
    {
        string GetLocation();
    }
}
