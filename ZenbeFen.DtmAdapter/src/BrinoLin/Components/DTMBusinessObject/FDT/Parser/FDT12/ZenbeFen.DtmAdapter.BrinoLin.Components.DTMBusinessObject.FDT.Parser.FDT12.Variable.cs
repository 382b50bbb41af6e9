/*
 * Node with a nodeId terminator and one eagerly created EnumeratorEntry child; EnumeratorVariable
 * pairs it with EnumeratorEntries.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class Variable : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly EnumeratorEntry EnumeratorEntry = new EnumeratorEntry();
        
        public Variable() : 
                base()
        {
        }
    }
}
