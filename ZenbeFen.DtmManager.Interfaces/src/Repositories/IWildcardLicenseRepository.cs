/*
 * Extends the generic WildcardLicense repository with a call that adds a wildcard licence from an
 * integer manufacturer code and device type code.
 */
namespace ZenbeFen.DtmManager.Interfaces.Repositories
{
    using TableRow = ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables.WildcardLicense.Columns;

    public interface IWildcardLicenseRepository : IGenericRepository<TableRow>
    {
        void AddWildcardLicense(int manufacturerCode, int deviceTypeCode);
    }
}
