/*
 * Copies a License row's version, imported and published values into a LicenseObject, with no key
 * and no conversion.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class LicenseMapper
    {
        public static LicenseObject MapToDto(this License.Columns entity)
        {
            return new LicenseObject
            {
                Version = entity.Version,
                Imported = entity.Imported,
                Published = entity.Published
            };
        }
    }
}
