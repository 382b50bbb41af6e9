using System;
using System.Runtime.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// <p> Holds information about a range. </p>
    /// <para>
    /// A range is a continuous range of values and is defined by a minValue and a maxValue.
    /// Values are ordered with MinValue being less than MaxValue.
    ///</para>
    ///</summary>
    /// <typeparam name="T">The <see cref="DataType"/>of the range.</typeparam>
    [Serializable]
    [DataContract]
    public sealed class Range<T> : FdiDataType<Range<T>>
    {
        #region  Data Members

        /// <summary>
        /// Gets or sets the <see cref="DataValue"/> of the range.
        /// </summary>
        [DataMember(IsRequired = true)]
        public DataValue<T> MinValue { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="DataValue"/> of the range.
        /// </summary>  
        [DataMember(IsRequired = true)]
        public DataValue<T> MaxValue { get; set; }
        #endregion

        /// <summary>
        /// Constructs a <see cref="Range"/> object.
        /// </summary>
        /// <param name="minValue">The <see cref="DataValue"/> of the range.</param>
        /// <param name="maxValue">The <see cref="DataValue"/> of the range.</param>
        public Range(DataValue<T> minValue, DataValue<T> maxValue)
        {
            // The ordering MinValue below MaxValue is documented but not enforced here; either
            // bound may also be null.
            MinValue = minValue;
            MaxValue = maxValue;
        }
    }
}
