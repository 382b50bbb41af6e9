/*
 * Turns a CommunicationInterface row into its transfer object, copying the key and building a
 * System.Version from the stored version text.
 */
using System;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class CommunicationInterfaceMapper
    {
        public static CommunicationInterfaceObject MapToDto(this CommunicationInterface.Columns entity)
        {
            return new CommunicationInterfaceObject
            {
                Id = entity.idCommunicationInterface,
                Version = new Version(entity.Version)
            };
        }
    }
}
