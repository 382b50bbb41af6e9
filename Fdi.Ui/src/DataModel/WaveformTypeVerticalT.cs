namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A waveform of vertical lines at the X values. (UID schema type WaveformTypeVerticalT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class WaveformTypeVerticalT {
        
        public WaveformValuesT Xvalues { get; set; }
    }
}
