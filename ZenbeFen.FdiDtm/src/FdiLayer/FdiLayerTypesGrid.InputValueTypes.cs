#pragma warning disable 1591

// The rest of the FDI UID client schema types in this namespace: the value types an input can take
// (InputValueTypeT): string, enumeration and bit enumeration.
namespace ZenbeFen.FdiDtm.FdiLayer 
{
    using System.Xml.Serialization;

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class StringT {

        public StringDataT DataType { get; set; }

        public uint Length { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class EnumerationItemT {

        public string Label { get; set; }

        public string Help { get; set; }

        public long Value { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class EnumerationItemListT {

        [XmlElementAttribute("EnumerationItem")]
        public EnumerationItemT[] EnumerationItem { get; set; }
    }

    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="http://fdi.org/2010/client")]
    public partial class BitEnumerationItemListT {

        [XmlElementAttribute("BitEnumerationItem")]
        public EnumerationItemT[] BitEnumerationItem { get; set; }
    }
}

#pragma warning restore 1591
