using System;
using System.Runtime.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Holds a <see cref="bool"/> value.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class BooleanValue : DataValue<bool>
    {
        #region ctor

        /// <summary>
        /// Creates an instance of <see cref="BooleanValue"/> class.
        /// </summary>
        public BooleanValue() : this(false)
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="BooleanValue"/> class.
        /// </summary>
        /// <param name="value">The value that the instance holds.</param>
        public BooleanValue(bool value) : base(value, DataType.Boolean)
        {
        }

        #endregion
    }
}
