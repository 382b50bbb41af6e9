namespace ZenbeFen.FdiDtm.Common.Extensions
{
    /// <summary>
    /// Provides extension methods for <see cref="CommunicationProtocol"/>.
    /// </summary>
    public static class CommunicationProtocolExtensions
    {
        /// <summary>
        /// Determines whether this <see cref="CommunicationProtocol"/> is unknown.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>
        ///   <c>true</c> if protocol is unknown; otherwise <c>false</c>.
        /// </returns>
        public static bool IsUnknown(this CommunicationProtocol protocol)
        {
            return protocol == CommunicationProtocol.Unknown;
        }

        /// <summary>
        /// Converts to CommunicationProtocol.
        /// </summary>
        /// <param name="protocol">The protocol.</param>
        /// <returns>The appropriate protocol or Unknown.</returns>
        public static CommunicationProtocol ToCommunicationProtocol(this string protocol)
        {
            // Parsing is case sensitive and also accepts numeric strings, so "1" yields HART and
            // "hart" yields Unknown.
            if (System.Enum.TryParse<CommunicationProtocol>(protocol, out CommunicationProtocol result))
            {
                return result;
            }
            return CommunicationProtocol.Unknown;
        }

        /// <summary>
        /// Converts to communication protocol.
        /// </summary>
        /// <param name="communicationProfile">Communication profile.</param>
        /// <returns>
        /// The corresponding <see cref="CommunicationProtocol"/>.
        /// </returns>
        public static CommunicationProtocol ToCommunicationProtocol(this CommunicationProfile communicationProfile)
        {
            // Each profile maps to its protocol family; every HART variant gives HART, both
            // Profibus variants give Profibus, and any other value, including Unknown, gives
            // Unknown.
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
            }
            return CommunicationProtocol.Unknown;
        }
    }
}
