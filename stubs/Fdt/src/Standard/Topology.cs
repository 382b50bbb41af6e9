// Stands in for: FDT 2 .NET standard, Fdt.Dtm.ChannelReference (a channel of a DTM in the frame's topology), as the
// DTM adapter's topology members name it.
namespace Fdt.Dtm
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ChannelReference : FdtDatatype<ChannelReference>
    {
        [DataMember] public Guid DtmSystemTag { get; set; }
        [DataMember] public string ChannelId { get; set; }
    }
}
