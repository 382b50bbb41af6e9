/*
 * Maps a LicenseManufacturer row to its transfer object, copying the name and code and nesting a
 * protocol object built through ProtocolMapper.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class LicenseManufacturerMapper
    {
        public static LicenseManufacturerObject MapToDto(this LicenseManufacturer.Columns entity)
        {
            // Only the protocol key is known here, so a Protocol row is built from idProtocol
            // alone; its other columns stay at their defaults in the mapped object.
            var protocol = new Interfaces.DataBaseStructure.Tables.Protocol.Columns { idProtocol = entity.idProtocol };
            var protocolObject = ProtocolMapper.MapToDto(protocol);

            return new LicenseManufacturerObject
            {
                ManufacturerName = entity.ManufacturerName,
                ManufacturerCode = entity.ManufacturerCode,
                Protocol = protocolObject,
            };
        }
    }
}
