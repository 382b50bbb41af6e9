/*
 * Combines a Variable and an EnumeratorEntries node under a nodeId terminator; since each of those
 * holds an EnumeratorEntry, one EnumeratorVariable builds two EnumeratorEntry instances.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class EnumeratorVariable : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly Variable Variable = new Variable();
        public readonly EnumeratorEntries EnumeratorEntries = new EnumeratorEntries();
        
        public EnumeratorVariable() : 
                base()
        {
        }
    }
}
