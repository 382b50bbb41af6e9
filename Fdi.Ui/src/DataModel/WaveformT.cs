/*
 * Describes one graph waveform for XmlSerializer. WaveformType holds one of four shape objects,
 * and the other members are optional settings: key points, axis reference, action lists, color,
 * line type, handling and visibility.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// One waveform of a graph. (UID schema type WaveformT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class WaveformT : LabelHelpT {
        
        /// <summary>
        /// The element name comes from the runtime type, for example a WaveformTypeYTT object is
        /// written as YT. An object of any other type makes serialization fail.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Horizontal", typeof(WaveformTypeHorizontalT))]
        [System.Xml.Serialization.XmlElementAttribute("Vertical", typeof(WaveformTypeVerticalT))]
        [System.Xml.Serialization.XmlElementAttribute("XY", typeof(WaveformTypeXYT))]
        [System.Xml.Serialization.XmlElementAttribute("YT", typeof(WaveformTypeYTT))]
        public object WaveformType { get; set; }

        public KeyPointListT KeyPointList { get; set; }

        public AxisReferenceT VerticalAxis { get; set; }

        public ActionListT InitActionList { get; set; }

        public ActionListT ExitActionList { get; set; }

        public ActionListT RefreshActionList { get; set; }

        public string Name { get; set; }

        public bool Emphasis { get; set; }

        public string LineColor { get; set; }

        public LineTypeT LineType { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LineTypeSpecified { get; set; }

        /// <summary>
        /// Starts as rw, and while it equals the DefaultValue it is left out when writing. A
        /// document without Handling reads back as rw.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(HandlingT.rw)]
        public HandlingT Handling { get; set; } = HandlingT.rw;

        public bool Visibility { get; set; }

        /// <summary>
        /// Visibility is written only while this is true, so a false Visibility is sent only if
        /// this is set as well.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VisibilitySpecified { get; set; }
    }
}
