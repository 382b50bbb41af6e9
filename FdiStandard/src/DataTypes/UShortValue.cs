using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates an unsigned 16-bit integer value.
    /// </summary>
    [System.Serializable, System.CLSCompliant(false)]
    [System.Runtime.Serialization.DataContract]
    public sealed class UShortValue : DataValue<ushort>
    {
        /// <summary>Initializes a new instance of the <see cref="UShortValue"/> class.</summary>
        public UShortValue()
            : this(0)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="UShortValue"/> class.</summary>
        /// <param name="value">The value.</param>
        [System.CLSCompliant(false)]
        public UShortValue(ushort value)
            : base(value, DataTypes.DataType.UShort)
        {
        }
    }

    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates a signed 32-bit integer value.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class IntValue : DataValue<int>
    {
        /// <summary>Initializes a new instance of the <see cref="IntValue"/> class.</summary>
        public IntValue()
            : this(0)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="IntValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public IntValue(int value)
            : base(value, DataTypes.DataType.Int)
        {
        }
    }
    
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class BinaryValue : DataValue<byte[]>
    {
        /// <summary>Initializes a new instance of the <see cref="BinaryValue"/> class.</summary>
        public BinaryValue()
            : this(null)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="BinaryValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public BinaryValue(byte[] value)
            : base(value, DataTypes.DataType.Binary)
        {
        }
    }
}
