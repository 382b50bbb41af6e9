/*
 * Holds the option labels of a selection for XML serialization. Each array entry is written as a
 * separate Option element with no wrapping element, and a null array writes none.
 */
#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class OptionListT {
        
        /// <summary>
        /// Array order matches the order of the Option elements in the XML.
        /// </summary>
        private LabelT[] optionField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("Option")]
        public LabelT[] Option {
            get {
                return this.optionField;
            }
            set {
                this.optionField = value;
            }
        }
    }
}

#pragma warning restore 1591
