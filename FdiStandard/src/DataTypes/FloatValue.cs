using System;
using System.Runtime.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Holds a <see cref="float"/> value.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class FloatValue : DataValue<float>
    {
        #region ctor

        /// <summary>
        /// Creates an instance of <see cref="FloatValue"/> class.
        /// </summary>
        public FloatValue() : this(0)
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="FloatValue"/> class.
        /// </summary>
        /// <param name="value">The value that the instance holds.</param>
        public FloatValue(float value) : base(value, DataType.Float)
        {
        }
        #endregion
    }
}
