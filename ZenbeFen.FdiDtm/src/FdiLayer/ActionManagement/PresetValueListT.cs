/*
 * Groups preset values for XML serialization, each written as its own PresetValue element with no
 * wrapper. DateTimeT and NumericT both use it for their preset choices.
 */
#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PresetValueListT {
        
        /// <summary>
        /// Array order matches the order of the PresetValue elements in the XML.
        /// </summary>
        private PresetValueT[] presetValueField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("PresetValue")]
        public PresetValueT[] PresetValue {
            get {
                return this.presetValueField;
            }
            set {
                this.presetValueField = value;
            }
        }
    }
}

#pragma warning restore 1591
