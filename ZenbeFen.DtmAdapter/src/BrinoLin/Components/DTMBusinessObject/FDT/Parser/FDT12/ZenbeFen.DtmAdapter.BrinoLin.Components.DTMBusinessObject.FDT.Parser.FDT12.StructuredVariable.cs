/*
 * Node combining a BinaryVariable, a StructuredElements node and a dataTypeDescriptor terminator
 * under nodeId. Each child is built in its field initializer, so constructing this node also
 * constructs StructuredElements, StructuredElement, Display and DtmVariableReference.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class StructuredVariable : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly BinaryVariable BinaryVariable = new BinaryVariable();
        public readonly StructuredElements StructuredElements = new StructuredElements();
        public readonly FDTNamespaceTerminator dataTypeDescriptor = new FDTNamespaceTerminator();
        
        public StructuredVariable() : 
                base()
        {
        }
    }
}
