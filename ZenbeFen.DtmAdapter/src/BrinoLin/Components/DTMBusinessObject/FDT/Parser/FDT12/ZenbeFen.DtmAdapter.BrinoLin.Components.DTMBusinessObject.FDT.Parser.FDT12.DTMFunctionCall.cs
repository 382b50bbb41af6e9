namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Root node of a function call document (which function of the DTM a frame calls), checked against
    /// DTMFunctionCallSchema.xml.
    /// </summary>
    [ComVisibleAttribute(false)]
    public class DTMFunctionCall : FDTNamespaceNode
    {
        private static readonly string[] _Schemas = new string[] {
                "DTMFunctionCallSchema.xml"};

        public readonly FDTNamespaceTerminator functionId = new FDTNamespaceTerminator();

        public override string[] GetSchemas()
        {
            return _Schemas;
        }
    }
}
