/*
 * Describes one device action for XML serialization, adding name, access, class and visibility to
 * the inherited label and help.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// An action (method) of the device. (UID schema type ActionT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ActionT : LabelHelpT {
        
        public string Name { get; set; }

        public AccessT Access { get; set; }

        /// <summary>
        /// Each XxxSpecified flag decides whether the value-type member above it is written; on
        /// reading it turns true only when that element was present, so Visibility false with
        /// VisibilitySpecified false means the element was absent.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessSpecified { get; set; }

        public ActionClassT Class { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ClassSpecified { get; set; }

        public bool Visibility { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibilitySpecified { get; set; }
    }
}
