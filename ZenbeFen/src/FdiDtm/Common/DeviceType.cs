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
    public partial class UipVariant {
        
        private string variantField;
        
        private string versionField;
        
        private Platform platformIdField;
        
        private string runtimeIdField;
        
        private string cpuInformationField;
        
        private string startElementNameField;
        
        private List<string> documentsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="ID", Namespace="")]
        public string Variant {
            get {
                return this.variantField;
            }
            set {
                this.variantField = value;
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
        public Platform PlatformId {
            get {
                return this.platformIdField;
            }
            set {
                this.platformIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="")]
        public string RuntimeId {
            get {
                return this.runtimeIdField;
            }
            set {
                this.runtimeIdField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="")]
        public string CpuInformation {
            get {
                return this.cpuInformationField;
            }
            set {
                this.cpuInformationField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="")]
        public string StartElementName {
            get {
                return this.startElementNameField;
            }
            set {
                this.startElementNameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfDocuments", Namespace="", IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="Document", Namespace="", DataType="ID", IsNullable=false)]
        public List<string> Documents {
            get {
                return this.documentsField;
            }
            set {
                this.documentsField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class RegDeviceType {
        
        private string manufacturerField;
        
        private string deviceModelField;
        
        private List<Registration> registrationsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Manufacturer {
            get {
                return this.manufacturerField;
            }
            set {
                this.manufacturerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string DeviceModel {
            get {
                return this.deviceModelField;
            }
            set {
                this.deviceModelField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfRegistrations", Namespace="")]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="Registration", Namespace="")]
        public List<Registration> Registrations {
            get {
                return this.registrationsField;
            }
            set {
                this.registrationsField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(TypeName="Interface", Namespace="http://fdi-cooperation.com/2010/package")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public partial class CommunicationInterface {
        
        private List<string> communicationProfilesField;
        
        private string versionField;
        
        private string manufacturerField;
        
        private string deviceModelField;

        private CommunicationRole communicationRoleField;

        private List<string> communicationProfileSupportFilesField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfCommunicationProfiles", Namespace="")]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="CommunicationProfile", Namespace="")]
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public List<string> CommunicationProfiles {
            get {
                return this.communicationProfilesField;
            }
            set {
                this.communicationProfilesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string Manufacturer {
            get {
                return this.manufacturerField;
            }
            set {
                this.manufacturerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string DeviceModel {
            get {
                return this.deviceModelField;
            }
            set {
                this.deviceModelField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public CommunicationRole CommunicationRole {
            get {
                return this.communicationRoleField;
            }
            set {
                this.communicationRoleField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfCommunicationProfileSupportFiles", Namespace="")]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="CommunicationProfileSupportFile", Namespace="")]
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public List<string> CommunicationProfileSupportFiles {
            get {
                return this.communicationProfileSupportFilesField;
            }
            set {
                this.communicationProfileSupportFilesField = value;
            }
        }

        public override string ToString() {
            return DeviceModel;
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class DeviceType {
        
        private List<LocalizedString> nameField;
        
        private string classificationField;
        
        private List<CommunicationInterface> interfacesField;
        
        private string eddField;
        
        private List<string> supportedDeviceRevisionsField;
        
        private List<string> imagesField;
        
        private List<string> documentsField;

        private List<SupportedUip> supportedUipsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        [System.Xml.Serialization.XmlArrayItemAttribute("value", Form=System.Xml.Schema.XmlSchemaForm.Unqualified, IsNullable=false)]
        public List<LocalizedString> Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ClassificationId", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Classification {
            get {
                return this.classificationField;
            }
            set {
                this.classificationField = value;
            }
        }

        [XmlIgnore]
        public ClassificationId ClassificationId {
            get {
                ClassificationId classid;
                return System.Enum.TryParse(Classification, out classid) ? classid : ClassificationId.UNIVERSAL;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfInterfaces", Namespace="", IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Interface", Namespace="", IsNullable=false)]
        public List<CommunicationInterface> Interfaces {
            get {
                return this.interfacesField;
            }
            set {
                this.interfacesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string Edd {
            get {
                return this.eddField;
            }
            set {
                this.eddField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfSupportedDeviceRevisions", Namespace="", IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="DeviceRevision", Namespace="", IsNullable=false)]
        public List<string> SupportedDeviceRevisions {
            get {
                return this.supportedDeviceRevisionsField;
            }
            set {
                this.supportedDeviceRevisionsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfImages", Namespace="", IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="Image", Namespace="", IsNullable=false)]
        public List<string> Images {
            get {
                return this.imagesField;
            }
            set {
                this.imagesField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfDocuments", Namespace="", IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="Document", Namespace="", IsNullable=false)]
        public List<string> Documents {
            get {
                return this.documentsField;
            }
            set {
                this.documentsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlArrayAttribute(ElementName="ListOfSupportedUips", Namespace="", IsNullable=true)]
        [System.Xml.Serialization.XmlArrayItemAttribute(ElementName="SupportedUip", Namespace="", IsNullable=false)]
        public List<SupportedUip> SupportedUips {
            get {
                return this.supportedUipsField;
            }
            set {
                this.supportedUipsField = value;
            }
        }
    }
}
