/*
 * Node whose only fields are the nodeId and idref terminators, with no nested node children; Unit,
 * LowerRange, UpperRange and ChannelReferences each embed one.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class ChannelReference : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator idref = new FDTNamespaceTerminator();
        
        public ChannelReference() : 
                base()
        {
        }
    }
}
