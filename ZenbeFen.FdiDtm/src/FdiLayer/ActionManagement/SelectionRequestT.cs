/*
 * Describes a selection request for XML serialization: a prompt string, plus an OptionListT whose
 * labels are written as Option elements.
 */
#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SelectionRequestT {
        
        /// <summary>
        /// Both fields stay null until set, and a null one is omitted when the object is written.
        /// </summary>
        private string promptField;
        
        private OptionListT optionListField;
        
        /// <remarks/>
        public string Prompt {
            get {
                return this.promptField;
            }
            set {
                this.promptField = value;
            }
        }
        
        /// <remarks/>
        public OptionListT OptionList {
            get {
                return this.optionListField;
            }
            set {
                this.optionListField = value;
            }
        }
    }
}

#pragma warning restore 1591
