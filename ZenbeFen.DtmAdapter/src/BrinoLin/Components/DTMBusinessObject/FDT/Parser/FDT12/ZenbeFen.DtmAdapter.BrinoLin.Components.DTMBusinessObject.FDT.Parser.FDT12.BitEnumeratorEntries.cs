/*
 * Node holding a nodeId terminator and one EnumeratorEntry child; it has the same shape as
 * EnumeratorEntries but is a separate type, embedded here by BitEnumeratorVariable.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class BitEnumeratorEntries : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly EnumeratorEntry EnumeratorEntry = new EnumeratorEntry();
        
        public BitEnumeratorEntries() : 
                base()
        {
        }
    }
}
