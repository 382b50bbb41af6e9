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
    [System.Xml.Serialization.XmlRootAttribute("FdiRegistrationCert", Namespace="http://fdi-cooperation.com/2010/package", IsNullable=false)]
    public partial class FdiRegistrationCert {
        
        private string packageIdField;
        
        private string versionField;
        
        private List<RegDeviceType> regDeviceTypesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string PackageId {
            get {
                return this.packageIdField;
            }
            set {
                this.packageIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfRegDeviceTypes", Namespace="")]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="RegDeviceType", Namespace="")]
        public List<RegDeviceType> RegDeviceTypes {
            get {
                return this.regDeviceTypesField;
            }
            set {
                this.regDeviceTypesField = value;
            }
        }
    }
}
