/*
 * Adds one Value to what it inherits from LabelHelpT, for XML serialization. PresetValueListT
 * holds these, and DateTimeT and NumericT reach them through that list.
 */
#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class PresetValueT : LabelHelpT {
        
        /// <summary>
        /// Null until set, and then omitted from the written XML.
        /// </summary>
        private VariantT valueField;
        
        /// <remarks/>
        public VariantT Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}

#pragma warning restore 1591
