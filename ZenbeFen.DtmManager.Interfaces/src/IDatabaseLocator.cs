/*
 * Redeclares ILocator.GetLocation, so one public method implements both.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
    public interface IDatabaseLocator : ILocator
    {
        string GetLocation();
    }
}
