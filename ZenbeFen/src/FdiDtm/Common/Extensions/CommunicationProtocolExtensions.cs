/*
 * Maps strings and package communication profiles onto the coarser CommunicationProtocol enum,
 * falling back to Unknown when nothing matches.
 */
using System;

namespace ZenbeFen.FdiDtm.Common.Extensions
{
    public static class CommunicationProtocolExtensions
    {
        public static bool IsUnknown(this CommunicationProtocol protocol) => protocol == CommunicationProtocol.Unknown;

        /// <summary>
        /// Parsing is case-sensitive and also accepts numeric text, so "HART" and "1" both give
        /// HART, while "hart" or null give Unknown.
        /// </summary>
        public static CommunicationProtocol ToCommunicationProtocol(this string protocol)
        {
            return Enum.TryParse(protocol, out CommunicationProtocol cp) ? cp : CommunicationProtocol.Unknown;
        }

        public static CommunicationProtocol ToCommunicationProtocol(this CommunicationProfile communicationProfile)
        {
            // All six hart_ profiles collapse to HART and both profibus profiles to Profibus;
            // CommunicationProfile.Unknown and any other value reach the default.
            switch (communicationProfile)
            {
                case CommunicationProfile.hart_fsk:
                case CommunicationProfile.hart_ip:
                case CommunicationProfile.hart_ir:
                case CommunicationProfile.hart_psk:
                case CommunicationProfile.hart_rs485:
                case CommunicationProfile.hart_wirelesshart:
                    return CommunicationProtocol.HART;
                case CommunicationProfile.profibus_pa:
                case CommunicationProfile.profibus_dp:
                    return CommunicationProtocol.Profibus;
                case CommunicationProfile.profinet_io:
                    return CommunicationProtocol.Profinet;
                default:
                    return CommunicationProtocol.Unknown;
            }
        }
    }
}
