namespace ZenbeFen.FdiDtm.FdiLayer {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class InputValueTypeT {
        
        private object itemField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BitEnumeration", typeof(BitEnumerationItemListT))]
        [System.Xml.Serialization.XmlElementAttribute("DateTimeType", typeof(DateTimeDataT))]
        [System.Xml.Serialization.XmlElementAttribute("Enumeration", typeof(EnumerationItemListT))]
        [System.Xml.Serialization.XmlElementAttribute("NumericType", typeof(NumericDataT))]
        [System.Xml.Serialization.XmlElementAttribute("StringType", typeof(StringT))]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
    }
}
