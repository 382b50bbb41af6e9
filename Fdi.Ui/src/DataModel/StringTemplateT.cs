namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Presentation of a string parameter. (UID schema type StringTemplateT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class StringTemplateT {
        
        public StringOptionListT Options { get; set; }

        public StringDataT DataType { get; set; }
    }
}
