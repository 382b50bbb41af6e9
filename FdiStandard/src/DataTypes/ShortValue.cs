using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates a signed 16-bit integer value.
    /// </summary>
    [System.Serializable, System.CLSCompliant(false)]
    [System.Runtime.Serialization.DataContract]
    public sealed class ShortValue : DataValue<short>
    {
        /// <summary>Initializes a new instance of the <see cref="ShortValue"/> class.</summary>
        public ShortValue()
            : this(0)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="ShortValue"/> class.</summary>
        /// <param name="value">The value.</param>
        [System.CLSCompliant(false)]
        public ShortValue(short value)
            : base(value, DataTypes.DataType.Short)
        {
        }
    }
}
