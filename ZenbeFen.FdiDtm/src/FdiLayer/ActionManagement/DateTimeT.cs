/*
 * Describes a date or time input for XML serialization: which kind of value is expected, plus an
 * optional list of preset choices shared in shape with NumericT.
 */
#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DateTimeT {
        
        /// <summary>
        /// Left unset, it holds Date, because the enum's default is zero and Date is listed first.
        /// </summary>
        private DateTimeDataT dataTypeField;
        
        /// <summary>
        /// Null when no presets are given, and then left out of the written XML.
        /// </summary>
        private PresetValueListT presetValueListField;
        
        /// <remarks/>
        public DateTimeDataT DataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
        
        /// <remarks/>
        public PresetValueListT PresetValueList {
            get {
                return this.presetValueListField;
            }
            set {
                this.presetValueListField = value;
            }
        }
    }
}

#pragma warning restore 1591
