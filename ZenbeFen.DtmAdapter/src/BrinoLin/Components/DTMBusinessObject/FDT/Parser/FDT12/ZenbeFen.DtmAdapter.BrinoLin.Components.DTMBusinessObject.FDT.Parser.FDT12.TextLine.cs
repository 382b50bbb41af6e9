/*
 * Holds nodeId and string_ terminators, the same layout as Display; the underscore avoids the C#
 * keyword string.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    public class TextLine : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator string_ = new FDTNamespaceTerminator();
        
        public TextLine() : 
                base()
        {
        }
    }
}
