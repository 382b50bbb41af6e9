/*
 * Carries a UidRef string and a ButtonListT, whose labels are written as Button elements, for XML
 * serialization.
 */
#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UidRequestT {
        
        /// <summary>
        /// A plain string with no format check; it is null until set and then left out of the XML.
        /// </summary>
        private string uidRefField;
        
        private ButtonListT buttonListField;
        
        /// <remarks/>
        public string UidRef {
            get {
                return this.uidRefField;
            }
            set {
                this.uidRefField = value;
            }
        }
        
        /// <remarks/>
        public ButtonListT ButtonList {
            get {
                return this.buttonListField;
            }
            set {
                this.buttonListField = value;
            }
        }
    }
}

#pragma warning restore 1591
