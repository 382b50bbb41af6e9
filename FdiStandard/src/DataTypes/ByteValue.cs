using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates an unsigned 8-bit integer value
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class ByteValue : DataValue<byte>
    {
        /// <summary>Initializes a new instance of the <see cref="ByteValue"/> class.</summary>
        public ByteValue()
            : this(0)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ByteValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public ByteValue(byte value)
            : base(value, DataTypes.DataType.Byte)
        {
        }
    }
}
