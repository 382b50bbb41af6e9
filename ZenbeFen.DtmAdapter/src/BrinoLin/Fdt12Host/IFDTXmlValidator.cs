/*
 * Checks whether an XML document string is valid for a given FDT namespace node.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.FDT12Host
{
    using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser;

    public interface IFDTXmlValidator
    {
        bool IsValid(FDTNamespaceNode fdtNamespaceNode, string document);
    }
}
