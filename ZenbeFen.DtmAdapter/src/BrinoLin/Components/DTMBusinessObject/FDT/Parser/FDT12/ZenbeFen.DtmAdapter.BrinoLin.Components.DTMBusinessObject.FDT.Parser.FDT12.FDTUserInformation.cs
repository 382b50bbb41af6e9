/*
 * Flat node of nine terminators: nodeId, projectName, userName, userLevel, oemService,
 * administrator, loginTime, loginLocation and sessionDescription, with no nested nodes. It carries
 * no ComVisible(false), so its COM visibility follows the assembly default. FDTUserInformation_
 * embeds one instance of it.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    public class FDTUserInformation : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator projectName = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator userName = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator userLevel = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator oemService = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator administrator = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator loginTime = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator loginLocation = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator sessionDescription = new FDTNamespaceTerminator();
        
        public FDTUserInformation() : 
                base()
        {
        }
    }
}
