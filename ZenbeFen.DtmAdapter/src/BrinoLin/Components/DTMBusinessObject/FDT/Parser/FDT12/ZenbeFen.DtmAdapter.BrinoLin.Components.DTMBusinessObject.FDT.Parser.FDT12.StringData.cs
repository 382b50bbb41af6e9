namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Schema node StringData of the FDT data types.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class StringData : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator @string = new FDTNamespaceTerminator();
    }
}
