namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Schema node NumberData of the FDT data types.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class NumberData : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator number = new FDTNamespaceTerminator();
    }
}
