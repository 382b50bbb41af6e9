namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A waveform of Y values at equidistant X. (UID schema type WaveformTypeYTT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class WaveformTypeYTT {
        
        public VariantT Xinitial { get; set; }

        public VariantT Xincrement { get; set; }

        public WaveformValuesT Yvalues { get; set; }

        public string NumberOfPoints { get; set; }
    }
}
