/*
 * Assigns the wildcard licence to a device type by guid, returns the current wildcard, and adjusts
 * it.
 */
namespace ZenbeFen.DtmManager.Interfaces.Services
{
    using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
    using ZenbeFen.DtmManager.Interfaces.TransferObjects;

    public interface IWildcardService
    {
        void AssignWildcardLicense(string deviceTypeGuid);

        WildcardLicenseObject GetWildcard();

        void AdjustWildcard();
    }
}
