/*
 * Copies a DeviceTypeRevision row into its transfer object, carrying the owning device type key
 * and the revision value, with no conversion or checks.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class DeviceTypeRevisionMapper
    {
        public static DeviceTypeRevisionObject MapToDto(this DeviceTypeRevision.Columns entity)
        {
            return new DeviceTypeRevisionObject
            {
                IdDeviceType = entity.idDeviceType,
                DeviceTypeRevision = entity.DeviceTypeRevision
            };
        }
    }
}
