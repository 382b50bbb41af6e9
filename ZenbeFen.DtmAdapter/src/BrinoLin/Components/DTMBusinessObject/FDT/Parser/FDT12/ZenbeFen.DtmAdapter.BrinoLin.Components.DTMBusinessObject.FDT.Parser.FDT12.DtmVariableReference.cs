/*
 * Flat node holding nodeId and reference terminators with no nested nodes; StructuredElement
 * embeds one next to a Display.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class DtmVariableReference : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator reference = new FDTNamespaceTerminator();
        
        public DtmVariableReference() : 
                base()
        {
        }
    }
}
