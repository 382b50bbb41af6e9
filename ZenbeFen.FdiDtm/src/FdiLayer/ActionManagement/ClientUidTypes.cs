#pragma warning disable 1591

// The rest of the FDI UID client schema (http://fdi.org/2010/client) as the dialogs of EDD methods use it:
// labels, variants, ranges, layouts and the response layout (UidLayoutInformation) the UI sends back for a
// built-in dialog. Written in the form of the generated types beside it, with the members the DTM reads.
namespace ZenbeFen.FdiDtm.FdiLayer.ActionManagement {
    using System.Xml.Serialization;

    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LabelT {

        [XmlElementAttribute("Label")]
        public string Label { get; set; }
    }

    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LabelHelpT : LabelT {

        public string Help { get; set; }
    }

    /// <summary>A value of one of the variant kinds; ItemElementName tells which.</summary>
    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class VariantT {

        [XmlElementAttribute("Boolean", typeof(bool))]
        [XmlElementAttribute("Date", typeof(System.DateTime), DataType="date")]
        [XmlElementAttribute("DateTime", typeof(System.DateTime))]
        [XmlElementAttribute("Double", typeof(double))]
        [XmlElementAttribute("Duration", typeof(string), DataType="duration")]
        [XmlElementAttribute("Float", typeof(float))]
        [XmlElementAttribute("Integer", typeof(long))]
        [XmlElementAttribute("String", typeof(string))]
        [XmlElementAttribute("Time", typeof(System.DateTime), DataType="time")]
        [XmlElementAttribute("UnsignedInteger", typeof(ulong))]
        [XmlChoiceIdentifierAttribute("ItemElementName")]
        public object Item { get; set; }

        [XmlIgnoreAttribute()]
        public FdiVariantType ItemElementName { get; set; }
    }

    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class RangeT {

        public VariantT MinValue { get; set; }

        public VariantT MaxValue { get; set; }
    }

    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class RangeListT {

        [XmlElementAttribute("Range")]
        public RangeT[] Range { get; set; }
    }

    /// <summary>The common part of windows, tables and the other layouts.</summary>
    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LayoutT : LabelHelpT {

        [XmlAttributeAttribute()]
        public string NodePath { get; set; }
    }

    /// <summary>The items of a layout (kept as XML; the DTM passes them through).</summary>
    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LayoutItemsT {

        [XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any { get; set; }
    }

    /// <summary>A response without data (acknowledgement, info, abort and the like).</summary>
    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ResponseT {
    }

    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SelectionResponseT : ResponseT {

        public uint SelectedOption { get; set; }
    }

    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UidResponseT : ResponseT {

        public uint SelectedButton { get; set; }
    }

    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class InputResponseT : ResponseT {

        public VariantT InputValue { get; set; }
    }

    /// <summary>The answer to one action request; ItemElementName tells which kind.</summary>
    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ActionResponseT {

        [XmlElementAttribute("AbortResponse", typeof(ResponseT))]
        [XmlElementAttribute("AcknowledgementResponse", typeof(ResponseT))]
        [XmlElementAttribute("DelayMessageResponse", typeof(ResponseT))]
        [XmlElementAttribute("InfoResponse", typeof(ResponseT))]
        [XmlElementAttribute("InputResponse", typeof(InputResponseT))]
        [XmlElementAttribute("SelectionResponse", typeof(SelectionResponseT))]
        [XmlElementAttribute("UidResponse", typeof(UidResponseT))]
        [XmlChoiceIdentifierAttribute("ItemElementName")]
        public ResponseT Item { get; set; }

        [XmlIgnoreAttribute()]
        public ActionResponseType ItemElementName { get; set; }
    }

    /// <summary>The root of a UID document; a response document holds one ActionResponse.</summary>
    [global::System.SerializableAttribute()]
    [XmlTypeAttribute(AnonymousType=true, Namespace="http://fdi.org/2010/client")]
    [XmlRootAttribute(Namespace="http://fdi.org/2010/client", IsNullable=false)]
    [global::System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class UidLayoutInformation {

        [XmlElementAttribute("ActionResponse", typeof(ActionResponseT))]
        public object Item { get; set; }
    }
}

#pragma warning restore 1591
