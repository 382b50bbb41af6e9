/*
 * Node holding a LowerRange, an UpperRange and a Unit under nodeId; the Unit brings its own
 * ChannelReference, so one Range builds three ChannelReference instances in total.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class Range : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly LowerRange LowerRange = new LowerRange();
        public readonly UpperRange UpperRange = new UpperRange();
        public readonly Unit Unit = new Unit();
        
        public Range() : 
                base()
        {
        }
    }
}
