/*
 * Describes an alarm node as eagerly built child fields: nodeId and alarmType terminators plus
 * Unit, StaticValue and ChannelReferences subnodes, each of which builds its own children when
 * constructed.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class Alarm : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator alarmType = new FDTNamespaceTerminator();
        public readonly Unit Unit = new Unit();
        public readonly StaticValue StaticValue = new StaticValue();
        public readonly ChannelReferences ChannelReferences = new ChannelReferences();
        
        public Alarm() : 
                base()
        {
        }
    }
}
