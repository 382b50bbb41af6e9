namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// One element of a waveform value array. (UID schema type WaveformVectorElementT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class WaveformVectorElementT {
        
        [System.ComponentModel.DefaultValueAttribute(HandlingT.rw)]
        public HandlingT Handling { get; set; } = HandlingT.rw;

        public double ScalingFactor { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScalingFactorSpecified { get; set; }
    }
}
