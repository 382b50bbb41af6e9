/*
 * Describes a grid of parameter vectors for XmlSerializer, with orientation and handling.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A grid of parameters. (UID schema type GridT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class GridT : UiElementSizeableT {
        
        public VectorListT VectorList { get; set; }

        public OrientationT Orientation { get; set; }

        /// <summary>
        /// The serializer omits Handling when it equals rw, and the initializer makes a missing
        /// element read back as rw.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(HandlingT.rw)]
        public HandlingT Handling { get; set; } = HandlingT.rw;
    }
}
