/*
 * Describes a string value for XML serialization by its StringDataT kind and a length.
 */
#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class StringT {
        
        /// <summary>
        /// Defaults to ASCII, the zero-valued first member, when never set.
        /// </summary>
        private StringDataT dataTypeField;
        
        /// <summary>
        /// Unsigned, so it cannot be negative, and it is 0 until set.
        /// </summary>
        private uint lengthField;
        
        /// <remarks/>
        public StringDataT DataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
        
        /// <remarks/>
        public uint Length {
            get {
                return this.lengthField;
            }
            set {
                this.lengthField = value;
            }
        }
    }
}

#pragma warning restore 1591
