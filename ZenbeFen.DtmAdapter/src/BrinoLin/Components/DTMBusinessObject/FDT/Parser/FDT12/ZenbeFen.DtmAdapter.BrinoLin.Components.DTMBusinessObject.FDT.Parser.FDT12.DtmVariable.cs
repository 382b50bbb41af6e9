/*
 * Describes a variable node: nodeId, name, descriptor and statusFlag terminators plus nested
 * Value, Unit, Ranges and StatusInformation nodes. Construction is deep, because Value alone
 * builds a full Variant with its string, number, time, enumerator, bit enumerator, binary and
 * structured children.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class DtmVariable : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator name = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator descriptor = new FDTNamespaceTerminator();
        public readonly Value Value = new Value();
        public readonly Unit Unit = new Unit();
        public readonly Ranges Ranges = new Ranges();
        public readonly FDTNamespaceTerminator statusFlag = new FDTNamespaceTerminator();
        public readonly StatusInformation StatusInformation = new StatusInformation();
        
        public DtmVariable() : 
                base()
        {
        }
    }
}
