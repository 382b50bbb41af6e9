/*
 * Carries a list of button labels for XML serialization. Because the array is tagged as Button
 * elements, each label becomes its own Button element directly inside the list, with no wrapping
 * array element. A null array writes none.
 */
#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ButtonListT {
        
        private LabelT[] buttonField;
        
        /// <remarks/>
        [global::System.Xml.Serialization.XmlElementAttribute("Button")]
        public LabelT[] Button {
            get {
                return this.buttonField;
            }
            set {
                this.buttonField = value;
            }
        }
    }
}

#pragma warning restore 1591
