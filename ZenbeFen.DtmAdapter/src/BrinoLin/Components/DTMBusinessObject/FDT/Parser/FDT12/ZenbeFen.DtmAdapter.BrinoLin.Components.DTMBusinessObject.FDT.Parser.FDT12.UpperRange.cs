/*
 * Mirrors LowerRange in layout: a nodeId terminator, a NumberData child and a ChannelReference
 * child, all created when the node is constructed.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class UpperRange : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly NumberData NumberData = new NumberData();
        public readonly ChannelReference ChannelReference = new ChannelReference();
        
        public UpperRange() : 
                base()
        {
        }
    }
}
