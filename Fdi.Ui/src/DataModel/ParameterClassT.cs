namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.6.1055.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [System.FlagsAttribute()]
    public enum ParameterClassT {
        
        /// <remarks/>
        ALARM = 1,
        
        /// <remarks/>
        ANALOG_INPUT = 2,
        
        /// <remarks/>
        ANALOG_OUTPUT = 4,
        
        /// <remarks/>
        COMPUTATION = 8,
        
        /// <remarks/>
        CONTAINED = 16,
        
        /// <remarks/>
        CORRECTION = 32,
        
        /// <remarks/>
        DEVICE = 64,
        
        /// <remarks/>
        SPECIALIST = 128,
        
        /// <remarks/>
        DIAGNOSTIC = 256,
        
        /// <remarks/>
        DIGITAL_INPUT = 512,
        
        /// <remarks/>
        DIGITAL_OUTPUT = 1024,
        
        /// <remarks/>
        DISCRETE_INPUT = 2048,
        
        /// <remarks/>
        DISCRETE_OUTPUT = 4096,
        
        /// <remarks/>
        DYNAMIC = 8192,
        
        /// <remarks/>
        FREQUENCY_INPUT = 16384,
        
        /// <remarks/>
        FREQUENCY_OUTPUT = 32768,
        
        /// <remarks/>
        HART = 65536,
        
        /// <remarks/>
        INPUT = 131072,
        
        /// <remarks/>
        IS_CONFIG = 262144,
        
        /// <remarks/>
        LOCAL = 524288,
        
        /// <remarks/>
        LOCAL_DISPLAY = 1048576,
        
        /// <remarks/>
        OPERATE = 2097152,
        
        /// <remarks/>
        OPTIONAL = 4194304,
        
        /// <remarks/>
        OUTPUT = 8388608,
        
        /// <remarks/>
        SERVICE = 16777216,
        
        /// <remarks/>
        TEMPORARY = 33554432,
        
        /// <remarks/>
        TUNE = 67108864,
    }
}
