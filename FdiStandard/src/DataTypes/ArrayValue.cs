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
    public sealed class ArrayValue<T> : DataValue<FdiList<T>> where T : FdiDataType<T>
    {
        #region ctor

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public ArrayValue() : this(null as FdiList<T>)
        {
        }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="elements">Elements of the array.</param>
        public ArrayValue( FdiList<T> elements ) : base( elements, DataType.Array )
        {
        }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="elements">Elements of the array.</param>
        public ArrayValue( T[] elements ) : this( new FdiList<T>( elements ) )
        {
        }
        #endregion
    }
}
