using System;
using System.Runtime.Serialization;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Limit bits as used in values and subscriptions.
    /// </summary>
    [Serializable]
    [Flags]
    public enum LimitBits
    {
        /// <summary>
        /// The value is not limited.
        /// </summary>
        [EnumMember]
        None = 0x0000,

        /// <summary>
        /// The value is at its lower limit.
        /// </summary>
        [EnumMember]
        Low = 0x0100,

        /// <summary>
        /// The value is at its upper limit.
        /// </summary>
        [EnumMember]
        High = 0x0200,

        /// <summary>
        /// The value is constant.
        /// </summary>
        [EnumMember]
        Constant = Low | High,
    }
}
