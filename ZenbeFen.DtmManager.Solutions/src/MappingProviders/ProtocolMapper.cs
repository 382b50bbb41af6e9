/*
 * Copies a Protocol row's key and name into a ProtocolObject, with no conversion or checks.
 */
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class ProtocolMapper
    {
        public static ProtocolObject MapToDto(this Protocol.Columns entity)
        {
            return new ProtocolObject
            {
                Id = entity.idProtocol,
                ProtocolName = entity.ProtocolName
            };
        }
    }
}
