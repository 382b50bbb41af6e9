/*
 * Wraps one FDTUserMessage with xmlns, fdt and nodeId terminators, the same shape as
 * FDTUserInformation_, but it does not override GetSchemas.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    public class FDTUserMessage_ : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator xmlns = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator fdt = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTUserMessage FDTUserMessage = new FDTUserMessage();
        
        public FDTUserMessage_() : 
                base()
        {
        }
    }
}
