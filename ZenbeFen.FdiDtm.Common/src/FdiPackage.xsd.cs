namespace ZenbeFen.FdiDtm.Common {
    using System.Xml.Serialization;
    
    
    [System.FlagsAttribute()]
    public enum PackageExceptionTypes {
        
        None = 0,
        
        IgnoreDeviceRevision = 1,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public enum ClassificationId {
        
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

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public enum CommunicationProfile {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_fsk,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_psk,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_wirelesshart,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_ip,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_rs485,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        hart_ir,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        profibus_dp,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        profibus_pa,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        profinet_io,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi-cooperation.com/2010/package")]
    [System.Runtime.Serialization.DataContractAttribute()]
    public enum CommunicationRole {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        SERVER,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CLIENT,
    }
}
