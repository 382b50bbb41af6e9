/*
 * Node with nodeId and string_ terminators; the trailing underscore is needed because string is a
 * C# keyword. Value and StructuredElement each embed one Display.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class Display : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator string_ = new FDTNamespaceTerminator();
        
        public Display() : 
                base()
        {
        }
    }
}
