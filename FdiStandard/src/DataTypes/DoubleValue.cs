using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates a double value.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class DoubleValue : DataValue<double>
    {
        /// <summary>Initializes a new instance of the <see cref="DoubleValue"/> class.</summary>
        public DoubleValue()
            : this(0)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="DoubleValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public DoubleValue(double value)
            : base(value, DataTypes.DataType.Double)
        {
        }
    }
}
