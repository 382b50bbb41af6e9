/*
 * Flat node with nodeId and staticValue terminators; the field differs from the class name only in
 * case, which C# permits for a member where an exact match would not compile.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class StaticValue : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator staticValue = new FDTNamespaceTerminator();
        
        public StaticValue() : 
                base()
        {
        }
    }
}
