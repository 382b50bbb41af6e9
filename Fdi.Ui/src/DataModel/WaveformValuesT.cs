namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The values of a waveform: the array parameter and its elements. (UID schema type WaveformValuesT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class WaveformValuesT {
        
        [System.Xml.Serialization.XmlArrayItemAttribute("WaveformVectorElement", IsNullable=false)]
        public WaveformVectorElementT[] WaveformVectorElementList { get; set; }

        public string DataArrayNodePath { get; set; }
    }
}
