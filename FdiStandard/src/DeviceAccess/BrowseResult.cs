using System;
using System.Runtime.Serialization;

namespace Fdi.DeviceAccess
{
	/// <summary>
	/// One entry returned by IDeviceModel.EndBrowse. Name and Label must each be unique within
	/// their parent node, and only Name is meant for diagnosis.
	/// </summary>
	[Serializable]
    [DataContract]
    public class BrowseResult : FdiDataType<BrowseResult>
	{
        #region  Data Members
        /// <summary>
        /// Gets or sets a string uniquely describing a node in the device. The node path starts from the top node of 
        /// the online hierarchy. This node shall always exist, if online access is available. 
        ///</summary>
        [DataMember(IsRequired = true)]
        public string NodePath { get; set; }

        /// <summary>
        /// Gets or sets the name of the node. This name is intended for diagnosis purposes only — in particular, applications 
        /// and device designers shall not rely on the name. The name shall be unique within its parent node. 
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the label of the node. The label is localized according to the current locale settings by the device. 
        /// The label shall be unique within its parent node. 
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Label { get; set; }
        #endregion

        /// <summary>
        /// Constructs a <see cref="BrowseResult"/> object.
        /// </summary>
        /// <param name="nodePath">A string uniquely describing a node in the device.</param>
        /// <param name="name">The name of the node.</param>
        /// <param name="label">The label of the node.</param>
        public BrowseResult(string nodePath, string name, string label)
        {
            // Nothing is checked here, so uniqueness of Name and Label is up to whoever builds the
            // result.
            NodePath = nodePath;
            Name     = name;
            Label    = label;
        }
    }  
}
