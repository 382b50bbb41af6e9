/*
 * Maps a CommunicationProfile row to its transfer object. The profile name is kept as text, and a
 * private helper also parses that same name into the FdiDtm.Common.CommunicationProfile enum.
 */
using System;
using static ZenbeFen.DtmManager.Interfaces.DataBaseStructure.Tables;
using ZenbeFen.DtmManager.Interfaces.TransferObjects;

namespace ZenbeFen.DtmManager.Solutions.MappingProviders
{
    internal static class CommunicationProfileMapper
    {
        public static CommunicationProfileObject MapToDto(this CommunicationProfile.Columns entity)
        {
            return new CommunicationProfileObject
            {
                Id = entity.idCommunicationProfile,
                CommunicationProfileName = entity.CommunicationProfileName,
                CommunicationProfileType = ParseCommunicationProfileType(entity.CommunicationProfileName)
            };
        }

        private static FdiDtm.Common.CommunicationProfile ParseCommunicationProfileType(string communicationProfileName)
        {
            // Enum.TryParse here is case sensitive and also accepts numeric text, so a name must
            // match an enum member exactly; any other text, null included, ends in an
            // ArgumentException.
            if (!Enum.TryParse(communicationProfileName, out FdiDtm.Common.CommunicationProfile communicationProfile))
            {
                throw new ArgumentException($"Unable to parse communication profile '{communicationProfileName}'");
            }

            return communicationProfile;
        }
    }
}
