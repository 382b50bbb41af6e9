/*
 * Describes a chart for XmlSerializer: its axes, its sources, the init, exit and refresh action
 * lists, and an optional cycle time and length.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A chart (trend, gauge, bar) of parameter values. (UID schema type ChartT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ChartT : UiElementSizeableT {
        
        public AxisListT AxisList { get; set; }

        public ChartSourceListT SourceList { get; set; }

        public ActionListT InitActionList { get; set; }

        public ActionListT ExitActionList { get; set; }

        public ActionListT RefreshActionList { get; set; }

        public ChartTypeT Type { get; set; }

        public uint CycleTime { get; set; }

        /// <summary>
        /// CycleTime and Length are written only when their Specified flag is true, so a cycle time
        /// of 0 is sent only if CycleTimeSpecified is set as well.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CycleTimeSpecified { get; set; }

        public ulong Length { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LengthSpecified { get; set; }
    }
}
