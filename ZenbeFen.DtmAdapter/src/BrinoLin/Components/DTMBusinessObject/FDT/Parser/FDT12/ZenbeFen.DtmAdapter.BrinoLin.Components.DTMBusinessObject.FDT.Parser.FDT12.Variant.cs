/*
 * Node whose dataType, byteLength and displayFormat terminators sit beside seven data children,
 * from StringData through StructuredVariable. All seven are constructed together with the node.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class Variant : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator dataType = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator byteLength = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator displayFormat = new FDTNamespaceTerminator();
        public readonly StringData StringData = new StringData();
        public readonly NumberData NumberData = new NumberData();
        public readonly TimeData TimeData = new TimeData();
        public readonly EnumeratorVariable EnumeratorVariable = new EnumeratorVariable();
        public readonly BitEnumeratorVariable BitEnumeratorVariable = new BitEnumeratorVariable();
        public readonly BinaryVariable BinaryVariable = new BinaryVariable();
        /// <summary>
        /// Because children are built in field initializers, adding a field whose type contains
        /// Variant would make construction recurse without end; that includes containing it
        /// indirectly, through Value or SubstituteValue.
        /// </summary>
        public readonly StructuredVariable StructuredVariable = new StructuredVariable();
        
        public Variant() : 
                base()
        {
        }
    }
}
