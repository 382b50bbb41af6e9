using System;
using System.Runtime.Serialization;

namespace Fdi.DataTypes
{
    /// <summary>
    /// Holds a <see cref="string"/> value.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class StringValue : DataValue<string>
    {
        #region ctor

        /// <summary>
        /// Creates an instance of <see cref="StringValue"/> class.
        /// </summary>
        public StringValue() : this(null as string)
        {
        }

        /// <summary>
        /// Creates an instance of <see cref="StringValue"/> class.
        /// </summary>
        /// <param name="value">The value that the instance holds.</param>
        public StringValue(string value) : base(value, DataType.String)
        {
        }
        #endregion
    }
}
