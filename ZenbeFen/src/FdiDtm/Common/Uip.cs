using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.Common {
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("UipCatalog", Namespace="http://fdi-cooperation.com/2010/package", IsNullable=false)]
    public partial class Uip {
        
        private string uipIdField;
        
        private string nameField;
        
        private string versionField;
        
        private string fdiVersionSupportedField;
        
        private string additionalField;

        private string styleField;
        
        private List<UipVariant> uIPVariantsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="")]
        public string UipId {
            get {
                return this.uipIdField;
            }
            set {
                this.uipIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="")]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="")]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="")]
        public string FdiVersionSupported {
            get {
                return this.fdiVersionSupportedField;
            }
            set {
                this.fdiVersionSupportedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="")]
        public string Additional {
            get {
                return this.additionalField;
            }
            set {
                this.additionalField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "", ElementName = "Style")]
        public string Style {
            get {
                return this.styleField;
            }
            set {
                this.styleField = value;
            }
        }

        [XmlIgnore]
        public UipStyle UipStyle {
            get {
                UipStyle uipStyle;
                return System.Enum.TryParse(Style, true, out uipStyle) ? uipStyle : UipStyle.Dialog;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfUipVariants", Namespace="", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="UipVariant", Namespace="")]
        public List<UipVariant> UIPVariants {
            get {
                return this.uIPVariantsField;
            }
            set {
                this.uIPVariantsField = value;
            }
        }
    }
}
