/*
 * Holds readAccess, writeAccess and nodeId terminators and one Range child, with the same access
 * pair that Unit, Value and StatusInformation also carry.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class Ranges : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator readAccess = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator writeAccess = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly Range Range = new Range();
        
        public Ranges() : 
                base()
        {
        }
    }
}
