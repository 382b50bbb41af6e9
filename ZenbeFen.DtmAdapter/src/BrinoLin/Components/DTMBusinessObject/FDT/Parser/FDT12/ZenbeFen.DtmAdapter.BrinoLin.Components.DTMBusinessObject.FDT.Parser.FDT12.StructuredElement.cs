/*
 * Element node combining nodeId and bitLength terminators with one Display and one
 * DtmVariableReference child; bitLength is a terminator field, so this class gives it no numeric
 * type.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class StructuredElement : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator bitLength = new FDTNamespaceTerminator();
        public readonly Display Display = new Display();
        public readonly DtmVariableReference DtmVariableReference = new DtmVariableReference();
        
        public StructuredElement() : 
                base()
        {
        }
    }
}
