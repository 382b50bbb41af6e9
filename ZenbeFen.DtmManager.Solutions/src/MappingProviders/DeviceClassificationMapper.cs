/*
 * Copies a DeviceClassification row into a DeviceClassificationObject, carrying over only the key
 * and the classification name, with no conversion or checks.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class DeviceClassificationMapper
    {
        public static DeviceClassificationObject MapToDto(this DeviceClassification.Columns entity)
        {
            return new DeviceClassificationObject
            {
                Id = entity.idDeviceClassification,
                DeviceClassificationName = entity.DeviceClassificationName,
            };
        }
    }
}
