using System;
using System.Runtime.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Holds a <see cref="Array"/> value.
    /// </summary>
    /// <typeparam name="T">The datatype of the array.</typeparam>
    [Serializable]
    [DataContract]
    public class RangeValue<T> : DataValue<Range<T>>
    {
        #region ctor

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public RangeValue() : this((Range<T>)null)
        {
        }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="value">The value that the instance holds.</param>
        public RangeValue(Range<T> value) : base(value, DataType.Range)
        {
        }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="minValue">The minimum value of the range.</param>
        /// <param name="maxValue">The maximum value of the range.</param>
        public RangeValue(DataValue<T> minValue, DataValue<T> maxValue)
            : this(new Range<T>(minValue, maxValue))
        {
        }

        #endregion
    }
}
