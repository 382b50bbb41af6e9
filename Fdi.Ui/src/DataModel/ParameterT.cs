/*
 * Describes one device variable placed in a layout, for XmlSerializer: unit, template, ranges,
 * edit action lists and display settings, several of them optional or defaulted.
 */
namespace Fdi.Ui.DataModel {
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// A variable of the device shown in a layout. (UID schema type ParameterT, Client_UID_schema.xsd)
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class ParameterT : UiElementSizeableT {
        
        public string Unit { get; set; }

        public UiTemplateT UITemplate { get; set; }

        public RangeListT RangeList { get; set; }

        public ActionListT PreEditActionList { get; set; }

        public ActionListT PostEditActionList { get; set; }

        public ParameterClassT Class { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ClassSpecified { get; set; }

        /// <summary>
        /// DefaultValue makes the serializer omit Handling when it is rw, and the initializer makes
        /// an absent element read back as rw, so both sides agree on the default.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(HandlingT.rw)]
        public HandlingT Handling { get; set; } = HandlingT.rw;

        public string DisplayFormat { get; set; }

        public string EditFormat { get; set; }

        public string TimeFormat { get; set; }

        public TimeScaleT TimeScale { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeScaleSpecified { get; set; }

        /// <summary>
        /// Written only when ScalingFactorSpecified is true; a factor of 0 and a missing factor
        /// both read as 0 and are told apart only by that flag.
        /// </summary>
        public double ScalingFactor { get; set; }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ScalingFactorSpecified { get; set; }

        /// <summary>
        /// These three flags default to true: only false is written, and a missing element reads
        /// back as true.
        /// </summary>
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool DisplayLabel { get; set; } = true;

        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool DisplayValue { get; set; } = true;

        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool DisplayUnit { get; set; } = true;
    }
}
