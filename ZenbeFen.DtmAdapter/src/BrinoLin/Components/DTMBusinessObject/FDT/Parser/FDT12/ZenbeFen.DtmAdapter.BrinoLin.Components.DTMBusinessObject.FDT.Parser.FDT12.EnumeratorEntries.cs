/*
 * Node with a nodeId terminator and one EnumeratorEntry child; EnumeratorVariable embeds it next
 * to a Variable, which has the same two-field layout.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class EnumeratorEntries : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly EnumeratorEntry EnumeratorEntry = new EnumeratorEntry();
        
        public EnumeratorEntries() : 
                base()
        {
        }
    }
}
