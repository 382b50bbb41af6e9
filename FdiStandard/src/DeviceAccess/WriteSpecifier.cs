using System;
using System.Runtime.Serialization;
using Fdi.DataTypes;

namespace Fdi.DeviceAccess
{
	/// <summary>
    /// A data structure discribing the a write to perform on a device node.
	/// </summary>
	[Serializable]
    [DataContract]
    public sealed class WriteSpecifier : FdiDataType<WriteSpecifier> 
	{
        #region  Properties
        /// <summary>
		/// Gets the node of the device on which to perform an operation.
		/// For example, the specified attributes are within the given node.
		/// </summary>
        [DataMember(IsRequired = true)]
        public NodeSpecifier Node { get; private set; }

		/// <summary>
		/// Gets a string that identifies a particular range within an Array of values or a string.
		/// This is only valid if the DataType (<see cref="DataValue.DataType"/>) of <see cref="Value"/> is DataType.Array or DataType.String. 
		/// </summary>
        [DataMember(IsRequired = true)]
        [CLSCompliant(false)]
        public ArrayIndexRange Range { get; private set; }

		/// <summary>
		/// Gets a value to write to the node attribute.
		/// </summary>
        [DataMember(IsRequired = true)]
        public DataValue Value { get; private set; }
		#endregion 

        /// <summary>
        /// Constructs an <see cref="WriteSpecifier"/> object.
        /// </summary>
        /// <param name="node">The node on which the operation is performed.</param>
        /// <param name="value">The value to write to the node.</param>
        public WriteSpecifier(NodeSpecifier node, DataValue value)
        {
            // Range stays null, which means the whole value is written rather than a slice of an
            // array or string.
            Node            = node;
            Value           = value;
        }

        /// <summary>
        /// Constructs an <see cref="WriteSpecifier"/> object.
        /// </summary>
        /// <param name="node">The node on which the operation is performed.</param>
        /// <param name="value">The value to write to the node.</param>
        ///<param name="range">
        ///A string that identifies a particular range within an Array of values or a string.
        ///</param>
        [CLSCompliant(false)]
        public WriteSpecifier(NodeSpecifier node, DataValue value, ArrayIndexRange range)
        {
            // A range only applies when Value holds DataType.Array or DataType.String; this
            // constructor does not check that.
            Node  = node;
            Value = value;
            Range = range;
        }
    }
}
