// Stands in for: FDT 2 .NET standard, Fdt.Dtm.IDtm (the interface of an FDT 2 DTM as a frame sees it) and Fdt.BusGuids.
// Declared partial: its members are in IDtm.Members.cs.
namespace Fdt.Dtm
{
    public partial interface IDtm
    {
    }
}

namespace Fdt
{
    /// <summary>Identifiers of the FDT bus protocols (the parts import it by an alias only).</summary>
    public static class BusGuids
    {
    }
}
