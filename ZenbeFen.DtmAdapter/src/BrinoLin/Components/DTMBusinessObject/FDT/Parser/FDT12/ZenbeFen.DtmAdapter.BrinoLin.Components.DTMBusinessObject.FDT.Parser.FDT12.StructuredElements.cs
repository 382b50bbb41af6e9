/*
 * Holds a nodeId terminator and exactly one StructuredElement instance, built with the container;
 * StructuredVariable embeds this node next to its BinaryVariable.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class StructuredElements : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly StructuredElement StructuredElement = new StructuredElement();
        
        public StructuredElements() : 
                base()
        {
        }
    }
}
