using System;
using System.Runtime.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Holds a <see cref="sbyte"/> value.
    /// </summary>
    [CLSCompliant( false )]
    [Serializable]
    [DataContract]
    public sealed class SByteValue : DataValue<sbyte>
    {
        #region ctor

        /// <summary>
        /// Creates an instance of <see cref="SByteValue"/> class.
        /// </summary>
        public SByteValue() : this(0)
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="SByteValue"/> class.
        /// </summary>
        /// <param name="value">The value that the instance holds.</param>
        public SByteValue(sbyte value) : base(value, DataType.SByte)
        {
        }
        #endregion
    }
}
