using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates an EUInfo value.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class EUInfoValue : DataValue<EUInfo>
    {
        /// <summary>Initializes a new instance of the <see cref="EUInfoValue"/> class.</summary>
        public EUInfoValue()
            : this(null)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="EUInfoValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public EUInfoValue(EUInfo value)
            : base(value, DataTypes.DataType.EngineeringUnit)
        {
        }
    }
    
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates an enumerator value.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class EnumValue : DataValue<EnumEntry>
    {
        /// <summary>Initializes a new instance of the <see cref="EnumValue"/> class.</summary>
        public EnumValue()
            : this(null)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="EnumValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public EnumValue(EnumEntry value)
            : base(value, DataTypes.DataType.Enumerator)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumValue"/> class.
        /// </summary>
        /// <param name="index">The index of the enumerator.</param>
        /// <param name="label">The enumerator label.</param>
        public EnumValue(int index, LocalizedText label)
            : this(new EnumEntry(index, label))
        {
        }
    }
}
