/*
 * Holds a nodeId terminator and a single ChannelReference child; despite the plural name, the
 * field is one instance, created with this node.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class ChannelReferences : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly ChannelReference ChannelReference = new ChannelReference();
        
        public ChannelReferences() : 
                base()
        {
        }
    }
}
