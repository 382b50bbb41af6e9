namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Schema node SubstituteType of the FDT data types.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class SubstituteType : FDTNamespaceNode
    {
    }
}
