/*
 * Describes a menu for XmlSerializer: its ordered layout items, the init, exit, pre-edit and
 * post-edit action lists, its node path and an optional style, access and visibility. Items of
 * many kinds share one object array, and each is written as the element named for its type.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A menu of the device description with its layout items. (UID schema type MenuT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class MenuT : LabelHelpT {
        
        /// <summary>
        /// Serialized as an ItemList wrapper whose children take their names from each item's
        /// runtime type, with a plain string becoming a Text element; array order is document
        /// order, so breaks and separators keep their place among the other items on a round trip.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute("Menu", typeof(MenuReferenceT), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Parameter", typeof(ParameterT), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Action", typeof(ActionT), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Image", typeof(ImageT), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Grid", typeof(GridT), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Chart", typeof(ChartT), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Graph", typeof(GraphT), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Plugin", typeof(PluginT), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Text", typeof(string), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("RowBreak", typeof(RowBreakT), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ColumnBreak", typeof(ColumnBreakT), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Separator", typeof(SeparatorT), IsNullable=false)]
        public object[] ItemList { get; set; }

        public ActionListT InitActionList { get; set; }

        public ActionListT ExitActionList { get; set; }

        public ActionListT PreEditActionList { get; set; }

        public ActionListT PostEditActionList { get; set; }

        public string NodePath { get; set; }

        public MenuStyleT Style { get; set; }

        /// <summary>
        /// Style, Access and Visibility are written only when their Specified flag is true; reading
        /// an absent element leaves the flag false and the value at its default.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StyleSpecified { get; set; }

        public AccessT Access { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessSpecified { get; set; }

        public bool Visibility { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibilitySpecified { get; set; }
    }
}
