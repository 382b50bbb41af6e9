/*
 * Copies a Runtime row's key and name into a RuntimeObject, with no conversion or checks.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class RuntimeMapper
    {
        public static RuntimeObject MapToDto(this Runtime.Columns entity)
        {
            return new RuntimeObject
            {
                Id = entity.idRuntime,
                RuntimeName = entity.RuntimeName,
            };
        }
    }
}
