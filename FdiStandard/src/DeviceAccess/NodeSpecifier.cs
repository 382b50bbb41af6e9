using System;

namespace Fdi.DeviceAccess
{
    /// <summary>
    /// 03/24/15
    /// Not covered in STK
    /// Basic data repsentation of a node specifier used by DeviceAccess
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class NodeSpecifier : FdiDataType<NodeSpecifier>
    {
        #region Properties

        /// <summary>
        /// The attribute stands before the doc comment; it still applies to the property.
        /// </summary>
        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        /// <summary>
        /// gets the node path of the specialized nodespecifier
        /// </summary>
        public String NodePath { get; private set; }

        [System.Runtime.Serialization.DataMember(IsRequired = true)]
        /// <summary>
        /// gets a value que to the use-online node selector.
        /// </summary>
        public bool UseOnline { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// sets up the instance of the class
        /// </summary>
        /// <param name="nodePath">path of the node to reference</param>
        /// <param name="useOnline">true if operations using this instance should be "Online" false if otherwise</param>
        public NodeSpecifier(string nodePath, bool useOnline)
        {
            // A null path is accepted here but fails Verify, because NodePath is required.
            this.NodePath = nodePath;
            this.UseOnline = useOnline;
        }

        #endregion
    }
}
