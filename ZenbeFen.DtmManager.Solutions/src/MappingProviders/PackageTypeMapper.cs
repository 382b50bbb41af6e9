/*
 * Copies a PackageType row's key and name into a PackageTypeObject, with no conversion or checks.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class PackageTypeMapper
    {
        public static PackageTypeObject MapToDto(this PackageType.Columns entity)
        {
            return new PackageTypeObject
            {
                Id = entity.idPackageType,
                PackageTypeName = entity.PackageTypeName
            };
        }
    }
}
