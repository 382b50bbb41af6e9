/*
 * Describes one plotted source of a chart for XmlSerializer, adding its parameters, the vertical
 * axis it uses and line styling to the inherited label and help.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A source of a chart: the parameters it plots and how. (UID schema type ChartSourceT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ChartSourceT : LabelHelpT {
        
        /// <summary>
        /// Written as repeated Parameter elements directly inside the source, with no wrapping list
        /// element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Parameter")]
        public ParameterT[] Parameter { get; set; }

        public AxisReferenceT VerticalAxis { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Has no Specified flag, so it is always written, and an absent element reads back as
        /// false.
        /// </summary>
        public bool Emphasis { get; set; }

        public string LineColor { get; set; }

        public LineTypeT LineType { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineTypeSpecified { get; set; }

        public bool Visibility { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibilitySpecified { get; set; }
    }
}
