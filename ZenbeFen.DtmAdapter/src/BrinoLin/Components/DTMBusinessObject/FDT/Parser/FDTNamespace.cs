namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser
{
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12;

    /// <summary>
    /// The document roots of the FDT 1.2 schemas that incoming documents are validated against.
    /// </summary>
    public static class FDTNamespace
    {
        public static class FDT12
        {
            public static readonly FDTOperationPhase FDTOperationPhase = new FDTOperationPhase();

            public static readonly DTMFunctionCall DTMFunctionCall = new DTMFunctionCall();
        }
    }
}
