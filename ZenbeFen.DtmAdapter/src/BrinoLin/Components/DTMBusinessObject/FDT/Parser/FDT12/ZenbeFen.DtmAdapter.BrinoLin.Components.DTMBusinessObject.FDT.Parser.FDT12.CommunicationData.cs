/*
 * Node with two terminator fields, nodeId and byteArray, and no nested nodes; byteArray has type
 * FDTNamespaceTerminator, not byte[].
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class CommunicationData : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator byteArray = new FDTNamespaceTerminator();
        
        public CommunicationData() : 
                base()
        {
        }
    }
}
