/*
 * Wraps exactly one Alarm child beside a nodeId terminator; the field holds a single node rather
 * than a list, and it is created together with the wrapper.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class Alarms : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly Alarm Alarm = new Alarm();
        
        public Alarms() : 
                base()
        {
        }
    }
}
