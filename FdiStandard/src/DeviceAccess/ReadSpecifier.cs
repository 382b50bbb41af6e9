using System;
using System.Runtime.Serialization;
using Fdi.DataTypes;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// A data structure which specifies the node and attribute for read operation  on device node.
    /// </summary>
	[Serializable]
    [DataContract]
    public sealed class ReadSpecifier : FdiDataType<ReadSpecifier>
    {
        #region  Data Members

        /// <summary>
        /// Gets the node of the device on which to perform an operation.
        /// For example, the specified attributes are within the given node.
        /// </summary>
        [DataMember(IsRequired = true)]
        public NodeSpecifier Node { get; private set; }

        /// <summary>
		/// Gets the attribute to read the value of node.
		/// </summary>
        [DataMember(IsRequired = true)]
        public AttributeType Attribute { get; private set; }

        /// <summary>
        /// Gets a string that identifies a particular range within an Array of values or a string.
        /// This is only valid if the <see cref="Attribute"/> is <see cref="AttributeType.Value"/>  
        /// and underlying value is either an array or a string.
        ///</summary>
        [DataMember(IsRequired = true)]
        [CLSCompliant( false )]
        public ArrayIndexRange Range { get; private set; }
        #endregion

        /// <summary>
        /// Constructs a <see cref="ReadSpecifier"/> object.
        /// </summary>
        /// <param name="node">The node on which the operation is performed.</param>
        /// <param name="attribute">The type of the attribute on which the operation is performed.</param>
        /// <seealso cref="NodeSpecifier"/>
        /// <seealso cref="AttributeType"/>
        public ReadSpecifier(NodeSpecifier node, AttributeType attribute) : this(node, attribute, null)
        {
        }

        /// <summary>
        /// Constructs a <see cref="ReadSpecifier"/> object.
        /// </summary>
        /// <param name="node">The node on which the operation is performed.</param>
        /// <param name="attribute">The type of the attribute on which the operation is performed.</param>
        /// <param name="range">
        /// A string that identifies a particular range within an Array of values or a string.
        /// This is only valid if the <see cref="Attribute"/> is <see cref="AttributeType.Value"/>  
        /// and underlying value is either an array or a string.
        /// </param>
        /// <seealso cref="NodeSpecifier"/>
        /// <seealso cref="AttributeType"/>
        /// <seealso cref="ArrayIndexRange"/>
        [CLSCompliant( false )]
        public ReadSpecifier(NodeSpecifier node, AttributeType attribute,ArrayIndexRange range)
        {
            // The two-argument constructor passes null for range, so the full attribute is read. A
            // range only makes sense when attribute is AttributeType.Value and the value is an
            // array or a string.
            Node        = node;
            Attribute   = attribute;
            Range       = range;
        }
    }
}
