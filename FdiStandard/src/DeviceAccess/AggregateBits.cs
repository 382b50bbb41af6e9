using System;
using System.Runtime.Serialization;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Aggregate bits as used in values and subscriptions.
    /// These aggregates describe the calculation of the item by the server.
    /// </summary>
    [Serializable]
    [Flags]
    public enum AggregateBits
    {
        /// <summary>
        /// This value is an ‘Raw Data' value.
        /// </summary>
        [EnumMember]
        Raw = 0x0000,

        /// <summary>
        /// At least one server-specified calculating algorithm was applied. These algorithms are server-specific.
        /// </summary>
        [EnumMember]
        Calculated = 0x0001,

        /// <summary>
        /// The value is calculated with a server-specified data interpolation.
        /// </summary>
        [EnumMember]
        Interpolated = 0x0002,

        /// <summary>
        /// Data Source Mask.
        /// </summary>
        [EnumMember]
        DataSourceMask = Calculated | Interpolated,

        /// <summary>
        /// The value could not be calculated, because the server-specified values at the end of the reading interval were missing or Bad.
        /// </summary>
        [EnumMember]
        Partial = 0x0004,

        /// <summary>
        /// The value could not be calculated, because the server-specified values at the end of the reading interval were not available. .
        /// </summary>
        [EnumMember]
        ExtraData = 0x0008,

        /// <summary>
        /// There are multiple values available for the Item within the specified interval.
        /// </summary>
        [EnumMember]
        MultipleValues = 0x0010,
    }   
}
