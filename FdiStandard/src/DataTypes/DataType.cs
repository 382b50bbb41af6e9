using System;
using System.Runtime.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// The type of a value in a DataValue RTAG.
    /// </summary>
    [Serializable]
    [DataContract]
    public enum DataType
    {
        /// <summary>
        /// The type is unset.
        /// </summary>
        [EnumMember]
        Null = 0,

        /// <summary>
        /// The value stored within the DataValue is of type Float.
        /// </summary>
        [EnumMember]
        Float = 1,

        /// <summary>
        /// The value stored within the DataValue is of type Double.
        /// </summary>
        [EnumMember]
        Double = 2,

        /// <summary>
        /// The value stored within the DataValue is of type Byte.
        /// </summary>
        [EnumMember]
        Byte = 3,

        /// <summary>
        /// The value stored within the DataValue is of type SByte.
        /// </summary>
        [EnumMember]
        SByte = 4,

        /// <summary>
        /// The value stored within the DataValue is of type Int.
        /// </summary>
        [EnumMember]
        Int = 5,

        /// <summary>
        /// The value stored within the DataValue is of type Short.
        /// </summary>
        [EnumMember]
        Short = 6,

        /// <summary>
        /// The value stored within the DataValue is of type Long.
        /// </summary>
        [EnumMember]
        Long = 7,

        /// <summary>
        /// The value stored within the DataValue is of type UShort.
        /// </summary>
        [EnumMember]
        UShort = 8,

        /// <summary>
        /// The value stored within the DataValue is of type UInt.
        /// </summary>
        [EnumMember]
        UInt = 9,

        /// <summary>
        /// The value stored within the DataValue is of type ULong.
        /// </summary>
        [EnumMember]
        ULong = 10,

        /// <summary>
        /// The value stored within the DataValue is of type DateTime.
        /// </summary>
        [EnumMember]
        DateTime = 11,

        /// <summary>
        /// The value stored within the DataValue is of type TimeSpan.
        /// </summary>
        [EnumMember]
        TimeSpan = 12,

        /// <summary>
        /// The value stored within the DataValue is of type String.
        /// </summary>
        [EnumMember]
        String = 13,

        /// <summary>
        /// The value stored within the DataValue is of type byte[].
        /// </summary>
        [EnumMember]
        Binary = 14,

        /// <summary>
        /// The value stored within the DataValue is of type Enumerator.
        /// </summary>
        [EnumMember]
        Enumerator = 15,

        /// <summary>
        /// The value stored within the DataValue is of type Boolean.
        /// </summary>
        [EnumMember]
        Boolean = 16,

        /// <summary>
        /// The value stored within the DataValue is of type FdiArray&lt;T>.
        /// </summary>
        [EnumMember]
        Array = 17,

        /// <summary>
        /// The value stored within the DataValue is of type Range&lt;T>.
        /// </summary>
        [EnumMember]
        Range = 18,

        /// <summary>
        /// The value stored within the DataValue is of type AccessRight.
        /// </summary>
        [EnumMember]
        AccessRights = 19,

        /// <summary>
        /// The value stored within the DataValue is of type EngineeringUnit.
        /// </summary>
        [EnumMember]
        EngineeringUnit = 20,

        /// <summary>
        /// The value stored within the DataValue is of type LocalizableString.
        /// </summary>
        [EnumMember]
        LocalizedText = 21,

        // Names the web backend (Fdi.Ui.Web.Backend) uses for the types above. They carry no
        // [EnumMember], so data contracts keep the names above.
        None = Null,
        Integer = Int,
        UInteger = UInt,
        ByteString = Binary,
        Enum = Enumerator,
        AccessRightsValue = AccessRights,
        EuInfo = EngineeringUnit,
        LocalizedTextValue = LocalizedText,

        // Names the UI host's copy of these types used (Fdi.Ui.Web.Extension).
        Bool = Boolean,
        EUInfo = EngineeringUnit,

        // Names the UI engine (Fdi.Ui) uses for the types above.
        Int32 = Int,
        Int64 = Long,
        UInt32 = UInt,
        UInt64 = ULong,
        TimeValue32 = TimeSpan,
        ByteArray = Binary,
        Bytes = Binary,
        Bit_String = Binary,
        Undefined = Null,
        Unknown = Null,
    }
}
