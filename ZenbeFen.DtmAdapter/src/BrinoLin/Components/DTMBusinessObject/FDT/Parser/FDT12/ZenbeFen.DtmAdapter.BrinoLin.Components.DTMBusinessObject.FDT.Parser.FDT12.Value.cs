/*
 * Node with nodeId, readAccess and writeAccess terminators plus one Display and one Variant child.
 * DtmVariable embeds it, so a variable's Variant sits at DtmVariable.Value.Variant.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class Value : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator readAccess = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator writeAccess = new FDTNamespaceTerminator();
        public readonly Display Display = new Display();
        public readonly Variant Variant = new Variant();
        
        public Value() : 
                base()
        {
        }
    }
}
