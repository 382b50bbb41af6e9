/*
 * Node with nodeId, readAccess and writeAccess terminators, an EnumeratorVariable and a
 * ChannelReference. Alarm, DtmVariable and Range each embed one, so each of those builds a full
 * EnumeratorVariable subtree.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class Unit : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator readAccess = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator writeAccess = new FDTNamespaceTerminator();
        public readonly EnumeratorVariable EnumeratorVariable = new EnumeratorVariable();
        public readonly ChannelReference ChannelReference = new ChannelReference();
        
        public Unit() : 
                base()
        {
        }
    }
}
