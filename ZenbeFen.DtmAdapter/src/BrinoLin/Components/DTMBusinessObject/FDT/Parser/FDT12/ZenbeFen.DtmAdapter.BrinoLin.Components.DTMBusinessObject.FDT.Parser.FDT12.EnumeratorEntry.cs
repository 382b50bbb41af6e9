/*
 * Flat node of four terminators, nodeId, index, name and descriptor. Five types shown here embed
 * it: BitEnumeratorEntries, BitVariable, EnumeratorEntries, StatusInformation and Variable.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class EnumeratorEntry : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator index = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator name = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator descriptor = new FDTNamespaceTerminator();
        
        public EnumeratorEntry() : 
                base()
        {
        }
    }
}
