using System;
using System.Runtime.Serialization;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// Specifies the attribute of a device node on which an operation is performed.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum AttributeType
    {
        /// <summary>
        /// No attribute.
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// The name of the node.
        /// </summary>
        [EnumMember]
        Name = 10,

        /// <summary>
        /// The label of the node.
        /// </summary>
        [EnumMember]
        Label = 11,

        /// <summary>
        /// The description of the node.
        /// </summary>
        [EnumMember]
        Description = 12,

        /// <summary>
        /// The locked status of the node.
        /// </summary>
        [EnumMember]
        LockedStatus = 30,

        /// <summary>
        /// The value of the node.
        /// </summary>
        [EnumMember]
        Value = 100,

        /// <summary>
        /// The data type of the value.
        /// </summary>
        [EnumMember]
        DataType = 101,

        /// <summary>
        /// The rank of the value.
        /// </summary>
        [EnumMember]
        ValueRank = 102,

        /// <summary>
        /// The dimensions of an array value.
        /// </summary>
        [EnumMember]
        ArrayDimensions = 103,

        /// <summary>
        /// The access rights of the node.
        /// </summary>
        [EnumMember]
        AccessRights = 105,

        /// <summary>
        /// The access rights of the node for the current user.
        /// </summary>
        [EnumMember]
        UserAccessRights = 106,

        /// <summary>
        /// The scaling factor of the value.
        /// </summary>
        [EnumMember]
        ScalingFactor = 107,

        /// <summary>
        /// The engineering unit range of the value.
        /// </summary>
        [EnumMember]
        EURange = 111,

        /// <summary>
        /// The engineering units of the value.
        /// </summary>
        [EnumMember]
        EngineeringUnits = 112,

        /// <summary>
        /// The enumeration values of the node.
        /// </summary>
        [EnumMember]
        EnumValues = 120,

        /// <summary>
        /// The label of the current value.
        /// </summary>
        [EnumMember]
        CurrentLabel = 121,

        /// <summary>
        /// The option names of the node.
        /// </summary>
        [EnumMember]
        OptionNames = 122,

        /// <summary>
        /// The name the web backend (Fdi.Ui.Web.Backend) uses for <see cref="None"/>.
        /// </summary>
        NONE = None,
    }
}
