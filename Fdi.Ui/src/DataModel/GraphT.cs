/*
 * Describes a graph for XmlSerializer: one horizontal axis, a list of further axes, the waveforms,
 * the init, exit and refresh action lists, and an optional cycle time.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A graph of waveforms. (UID schema type GraphT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class GraphT : UiElementSizeableT {
        
        public AxisT HorizontalAxis { get; set; }

        public AxisListT AxisList { get; set; }

        public WaveformListT WaveformList { get; set; }

        public ActionListT InitActionList { get; set; }

        public ActionListT ExitActionList { get; set; }

        public ActionListT RefreshActionList { get; set; }

        public uint CycleTime { get; set; }

        /// <summary>
        /// Set this together with CycleTime; while it is false the cycle time is left out of the
        /// XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CycleTimeSpecified { get; set; }
    }
}
