/*
 * Node pairing a NumberData child with a ChannelReference under a nodeId terminator; UpperRange
 * has the identical field layout, and Range holds one of each.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class LowerRange : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly NumberData NumberData = new NumberData();
        public readonly ChannelReference ChannelReference = new ChannelReference();
        
        public LowerRange() : 
                base()
        {
        }
    }
}
