namespace ZenbeFen.FdiDtm.ProtocolProfinet
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;

    using Fdt.Datatypes.Profinet;

    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "http://PI/FDI/2012/PROFILE/PROFINET")]
    [XmlRoot("Network", Namespace = "http://PI/FDI/2012/PROFILE/PROFINET", IsNullable = false)]
    public partial class ProfinetNetworkT
    {
        private ProfinetConnectionPointT[] connectionPointField;

        [XmlElement("ConnectionPoint")]
        public ProfinetConnectionPointT[] ConnectionPoint
        {
            get
            {
                return this.connectionPointField;
            }
            set
            {
                this.connectionPointField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "http://PI/FDI/2012/PROFILE/PROFINET")]
    public partial class ProfinetConnectionPointT
    {
        private ProfinetIdentificationT identificationField;

        private string mACField;

        private string iPv4Field;

        private string dNSNameField;

        private string subnetMaskField;

        private string gatewayField;

        public ProfinetIdentificationT Identification
        {
            get
            {
                return this.identificationField;
            }
            set
            {
                this.identificationField = value;
            }
        }

        [XmlAttribute]
        public string MAC
        {
            get
            {
                return this.mACField;
            }
            set
            {
                this.mACField = value;
            }
        }

        [XmlAttribute]
        public string IPv4
        {
            get
            {
                return this.iPv4Field;
            }
            set
            {
                this.iPv4Field = value;
            }
        }

        [XmlAttribute]
        public string DNSName
        {
            get
            {
                return this.dNSNameField;
            }
            set
            {
                this.dNSNameField = value;
            }
        }

        [XmlAttribute]
        public string SubnetMask
        {
            get
            {
                return this.subnetMaskField;
            }
            set
            {
                this.subnetMaskField = value;
            }
        }

        [XmlAttribute]
        public string Gateway
        {
            get
            {
                return this.gatewayField;
            }
            set
            {
                this.gatewayField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "http://PI/FDI/2012/PROFILE/PROFINET")]
    public partial class ProfinetIdentificationT
    {
        private string vendorIDField;

        private string deviceIDField;

        [XmlAttribute]
        public string VendorID
        {
            get
            {
                return this.vendorIDField;
            }
            set
            {
                this.vendorIDField = value;
            }
        }

        [XmlAttribute]
        public string DeviceID
        {
            get
            {
                return this.deviceIDField;
            }
            set
            {
                this.deviceIDField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "http://PI/FDI/2012/PROFILE/PROFINET")]
    [XmlRoot("sendData", Namespace = "http://PI/FDI/2012/PROFILE/PROFINET", IsNullable = false)]
    public partial class TransferSendDataT
    {
        private OperationT oPERATIONField;

        private ushort sLOTField;

        private ushort sUBSLOTField;

        private ushort iNDEXField;

        private uint aPIField;

        private byte[] rEQUESTField;

        [XmlAttribute]
        public OperationT OPERATION
        {
            get
            {
                return this.oPERATIONField;
            }
            set
            {
                this.oPERATIONField = value;
            }
        }

        [XmlAttribute]
        public ushort SLOT
        {
            get
            {
                return this.sLOTField;
            }
            set
            {
                this.sLOTField = value;
            }
        }

        [XmlAttribute]
        public ushort SUBSLOT
        {
            get
            {
                return this.sUBSLOTField;
            }
            set
            {
                this.sUBSLOTField = value;
            }
        }

        [XmlAttribute]
        public ushort INDEX
        {
            get
            {
                return this.iNDEXField;
            }
            set
            {
                this.iNDEXField = value;
            }
        }

        [XmlAttribute]
        public uint API
        {
            get
            {
                return this.aPIField;
            }
            set
            {
                this.aPIField = value;
            }
        }

        [XmlAttribute(DataType = "hexBinary")]
        public byte[] REQUEST
        {
            get
            {
                return this.rEQUESTField;
            }
            set
            {
                this.rEQUESTField = value;
            }
        }
    }

    [GeneratedCode("xsd", "4.0.30319.1")]
    [Serializable]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [XmlType(Namespace = "http://PI/FDI/2012/PROFILE/PROFINET")]
    [XmlRoot("receiveData", Namespace = "http://PI/FDI/2012/PROFILE/PROFINET", IsNullable = false)]
    public partial class TransferResultDataT
    {
        private byte[] rEPLYField;

        private byte[] rESPONSE_CODESField;

        [XmlAttribute(DataType = "hexBinary")]
        public byte[] REPLY
        {
            get
            {
                return this.rEPLYField;
            }
            set
            {
                this.rEPLYField = value;
            }
        }

        [XmlAttribute(DataType = "hexBinary")]
        public byte[] RESPONSE_CODES
        {
            get
            {
                return this.rESPONSE_CODESField;
            }
            set
            {
                this.rESPONSE_CODESField = value;
            }
        }
    }
}
