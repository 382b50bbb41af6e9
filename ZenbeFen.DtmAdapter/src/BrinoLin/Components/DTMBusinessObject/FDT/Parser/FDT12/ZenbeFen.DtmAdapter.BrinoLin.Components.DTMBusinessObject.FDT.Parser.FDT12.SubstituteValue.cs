/*
 * Node holding a nodeId terminator, a SubstituteType child and a Variant child; constructing it
 * therefore also builds every child of Variant.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class SubstituteValue : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly SubstituteType SubstituteType = new SubstituteType();
        public readonly Variant Variant = new Variant();
        
        public SubstituteValue() : 
                base()
        {
        }
    }
}
