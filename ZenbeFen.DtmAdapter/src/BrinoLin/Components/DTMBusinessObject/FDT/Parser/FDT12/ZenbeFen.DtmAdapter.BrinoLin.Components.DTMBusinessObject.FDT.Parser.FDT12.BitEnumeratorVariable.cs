/*
 * Pairs a BitVariable with a BitEnumeratorEntries node under one nodeId terminator; both children,
 * and the EnumeratorEntry nodes inside them, exist as soon as this object is constructed.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class BitEnumeratorVariable : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly BitVariable BitVariable = new BitVariable();
        public readonly BitEnumeratorEntries BitEnumeratorEntries = new BitEnumeratorEntries();
        
        public BitEnumeratorVariable() : 
                base()
        {
        }
    }
}
