using System.Runtime.Serialization;

namespace ZenbeFen.FdiDtm.Common
{

    /// <summary>
    /// Defines which communication protocols are supported.
    /// </summary>
    [DataContract]
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum CommunicationProtocol : byte
    {
        /// <summary>
        /// Unknown.
        /// </summary>
        [EnumMember]Unknown,

        /// <summary>
        /// <see href="https://en.wikipedia.org/wiki/Highway_Addressable_Remote_Transducer_Protocol">HART communication</see>.
        /// </summary>
        [EnumMember]HART,

        /// <summary>
        /// <see href="https://en.wikipedia.org/wiki/Profibus">Profibus</see> communication.
        /// </summary>
        [EnumMember]Profibus,

        /// <summary>
        /// <see href="https://en.wikipedia.org/wiki/Profinet">Profinet</see> communication.
        /// </summary>
        [EnumMember]Profinet,

    }
}
