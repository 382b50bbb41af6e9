namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Schema node BinaryVariable of the FDT data types.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class BinaryVariable : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator binData = new FDTNamespaceTerminator();
    }
}
