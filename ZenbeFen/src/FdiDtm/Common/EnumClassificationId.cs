using System;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace ZenbeFen.FdiDtm.Common
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    public enum ClassificationId
    {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ACTUATOR,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ACTUATOR_ELECTRO_PNEUMATIC,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ACTUATOR_ELECTRIC,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ACTUATOR_HYDRAULIC,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        CONVERTER,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CONTROLLER,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DISCRETE_IN,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DISCRETE_OUT,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ELECTRICAL_DISTRIBUTION,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ELECTRICAL_DISTRIBUTION_POWER_MONITORING,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        FREQUENCY_CONVERTER,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        INDICATOR,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NETWORK,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NETWORK_COMMUNICATION_SERVICE_PROVIDER,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NETWORK_COMPONENT,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NETWORK_COMPONENT_WIRELESSADAPTER,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NETWORK_CONNECTION_POINT,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        REMOTEIO,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RECORDER,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_ACOUSTIC,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_ANALYTIC,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_ANALYTIC_GAS,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_ANALYTIC_LIQUID,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_CONCENTRATION,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_DENSITY,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_DENSITY_RADIOMETRIC,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_FLOW,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_FLOW_CORIOLIS,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_FLOW_ELECTRO_MAGNETIC,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_FLOW_MECHANICAL,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_FLOW_RADIOMETRIC,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_FLOW_THERMAL,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_FLOW_ULTRASONIC,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_FLOW_VORTEX_COUNTER,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_LEVEL,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_LEVEL_BUOYANCY,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_LEVEL_CAPACITIVE,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_LEVEL_ECHO,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_LEVEL_HYDROSTATIC,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_LEVEL_RADIOMETRIC,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_MULTIVARIABLE,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_POSITION,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_PRESSURE,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SENSOR_TEMPERATURE,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SEMICONDUCTOR,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SWITCHGEAR,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UNIVERSAL,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    public enum CommunicationProfile {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown,

        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_fsk,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_psk,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_wirelesshart,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_ip,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_rs485,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_ir,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        profibus_dp,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        profibus_pa,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        profinet_io,
    }

    /// <summary>
    /// Defines a communication protocol.
    /// </summary>
    [DataContract]
    [Obfuscation(Exclude = true)]
    public enum CommunicationProtocol : byte
    {
        /// <summary>
        /// The communication protocol has not been set.
        /// </summary>
        [EnumMember]
        Unknown = 0,
        /// <summary>
        /// The communication protocol is HART.
        /// </summary>
        [EnumMember]
        HART = 1,
        /// <summary>
        /// The communication protocol is Profibus.
        /// </summary>
        [EnumMember]
        Profibus = 2,
        /// <summary>
        /// The communication protocol is Profinet.
        /// </summary>
        [EnumMember]
        Profinet = 3,
    }

    public enum EddGuidType
    {
        /// <summary>
        /// DeviceType dataset.
        /// </summary>
        DeviceType,
        /// <summary>
        /// DatasetFormat dataset.
        /// </summary>
        DatasetFormat
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    public enum PackageType {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Device,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Uip,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Communication,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Profile,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    public enum CommunicationRole {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SERVER,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        CLIENT,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    public enum Platform {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Workstation,

        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Mobile,

        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown,
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package", TypeName="UipStyleT")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public enum UipStyle {

        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="WINDOW")]
        Window,

        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute(Value="DIALOG")]
        Dialog,
    }
}
