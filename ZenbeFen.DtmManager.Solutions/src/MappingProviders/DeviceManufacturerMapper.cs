/*
 * Copies a DeviceManufacturer row into a DeviceManufacturerObject field by field, with no
 * conversion or checks: the key comes from idManufacturer, followed by the name, code, contact and
 * URL.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class DeviceManufacturerMapper
    {
        public static DeviceManufacturerObject MapToDto(this DeviceManufacturer.Columns entity)
        {
            return new DeviceManufacturerObject
            {
                Id = entity.idManufacturer,
                ManufacturerName = entity.ManufacturerName,
                ManufacturerCode = entity.ManufacturerCode,
                ManufacturerContact = entity.ManufacturerContact,
                ManufacturerUrl = entity.ManufacturerUrl,
            };
        }
    }
}
