/*
 * Node with nodeId, readAccess and writeAccess terminators and one EnumeratorEntry child, which is
 * a single eagerly created instance, not a collection. DtmVariable embeds it beside its statusFlag
 * terminator.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class StatusInformation : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator readAccess = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator writeAccess = new FDTNamespaceTerminator();
        public readonly EnumeratorEntry EnumeratorEntry = new EnumeratorEntry();
        
        public StatusInformation() : 
                base()
        {
        }
    }
}
