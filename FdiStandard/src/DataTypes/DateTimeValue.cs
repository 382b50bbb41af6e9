using System.Xml.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Stk: Requirements Collection
    /// Part of Stk: CR0765,CR0815,CR0816,CR0817
    /// Encapsulates a DateTime value.
    /// </summary>
    [System.Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class DateTimeValue : DataValue<System.DateTime>
    {
        /// <summary>Initializes a new instance of the <see cref="DateTimeValue"/> class.</summary>
        public DateTimeValue()
            : this(new System.DateTime())
        {
        }

        /// <summary>Initializes a new instance of the <see cref="DateTimeValue"/> class.</summary>
        /// <param name="value">The value.</param>
        public DateTimeValue(System.DateTime value)
            : base(value, DataTypes.DataType.DateTime)
        {
        }
    }
}
