/*
 * Describes a numeric input or display for XML serialization: the number kind, unit text, display
 * and edit format strings, allowed ranges and preset choices. Each property reads and writes its
 * own backing field with no checks. Nothing ties the formats or ranges to the data type, so
 * consumers must keep them consistent.
 */
#pragma warning disable 1591

namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    
    
    /// <remarks/>
    [global::System.SerializableAttribute()]
    [global::System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class NumericT {
        
        /// <summary>
        /// Defaults to SignedInteger, the first and zero-valued member, when never set or absent
        /// from the XML.
        /// </summary>
        private NumericDataT dataTypeField;
        
        /// <summary>
        /// This and the other reference fields stay null until set, and a null one is left out of
        /// the written XML.
        /// </summary>
        private string unitField;
        
        private string displayFormatField;
        
        private string editFormatField;
        
        private RangeListT rangeListField;
        
        private PresetValueListT presetValueListField;
        
        /// <remarks/>
        public NumericDataT DataType {
            get {
                return this.dataTypeField;
            }
            set {
                this.dataTypeField = value;
            }
        }
        
        /// <remarks/>
        public string Unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
            }
        }
        
        /// <remarks/>
        public string DisplayFormat {
            get {
                return this.displayFormatField;
            }
            set {
                this.displayFormatField = value;
            }
        }
        
        /// <remarks/>
        public string EditFormat {
            get {
                return this.editFormatField;
            }
            set {
                this.editFormatField = value;
            }
        }
        
        /// <remarks/>
        public RangeListT RangeList {
            get {
                return this.rangeListField;
            }
            set {
                this.rangeListField = value;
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
