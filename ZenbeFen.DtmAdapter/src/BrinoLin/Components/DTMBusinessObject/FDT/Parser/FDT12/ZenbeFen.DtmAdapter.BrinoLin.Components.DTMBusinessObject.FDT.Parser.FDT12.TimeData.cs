namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Schema node TimeData of the FDT data types.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class TimeData : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator time = new FDTNamespaceTerminator();
    }
}
