// Stands in for: FDT 2 .NET standard, Fdt.Dtm.DataAccess: the value of a data item in a read or write response
// (members used by the FDT 2 DTM, part 011).
namespace Fdt.Dtm.DataAccess
{
    using System.Runtime.Serialization;

    [DataContract]
    public class DataValue : FdtDatatype<DataValue>
    {
        [DataMember] public object Value { get; set; }
    }
}
