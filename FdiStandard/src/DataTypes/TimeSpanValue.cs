using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765.2,CR0815.2,CR0817,CR0817.1
    /// Encapsulates a TimeSpan value.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class TimeSpanValue : DataValue<System.TimeSpan>
    {
        /// <summary>Initializes a new instance of the <see cref="TimeSpanValue"/> class.</summary>
        public TimeSpanValue()
            : this(new System.TimeSpan())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="TimeSpanValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public TimeSpanValue(System.TimeSpan value)
            : base(value, DataTypes.DataType.TimeSpan)
        {
        }
    }
}
