// Stands in for: FDT 2 .NET standard, Fdt.Dtm.IDtm (the interface of an FDT 2 DTM as a frame sees it) and Fdt.BusGuids.
// Declared partial and empty: its members come with the Common Components' DtmMain, which implements it and which this
// stand-in does not hold (only the DTM adapter parts 001, 002, 022, 024, 031, 032, outside the build, use it).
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
