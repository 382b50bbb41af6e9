/*
 * Groups nodeId, name and descriptor terminators with one DtmVariable child; the child is a single
 * eagerly built instance, so every DtmVariables object also carries a full DtmVariable subtree.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class DtmVariables : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator name = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator descriptor = new FDTNamespaceTerminator();
        public readonly DtmVariable DtmVariable = new DtmVariable();
        
        public DtmVariables() : 
                base()
        {
        }
    }
}
