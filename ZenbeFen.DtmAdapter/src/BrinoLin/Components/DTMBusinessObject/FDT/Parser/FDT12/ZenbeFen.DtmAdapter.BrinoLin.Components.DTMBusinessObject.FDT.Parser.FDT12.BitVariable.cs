/*
 * Node with a nodeId terminator and one eagerly created EnumeratorEntry child; Variable has the
 * same field layout but is a distinct type.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class BitVariable : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly EnumeratorEntry EnumeratorEntry = new EnumeratorEntry();
        
        public BitVariable() : 
                base()
        {
        }
    }
}
