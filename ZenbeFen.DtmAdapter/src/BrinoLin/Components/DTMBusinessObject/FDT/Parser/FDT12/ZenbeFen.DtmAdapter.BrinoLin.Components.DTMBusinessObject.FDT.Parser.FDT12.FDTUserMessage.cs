/*
 * Message node made of seven leading terminators (nodeId, messageType, messageButtons,
 * messageDefault, title, helpFile, helpContext), one TextLine and one DtmVariable child, and the
 * resultMessage and resultStatus terminators.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    public class FDTUserMessage : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator messageType = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator messageButtons = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator messageDefault = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator title = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator helpFile = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator helpContext = new FDTNamespaceTerminator();
        public readonly TextLine TextLine = new TextLine();
        /// <summary>
        /// Embedding DtmVariable makes each FDTUserMessage build a full variable subtree, including
        /// Value, Variant, Unit, Ranges and StatusInformation.
        /// </summary>
        public readonly DtmVariable DtmVariable = new DtmVariable();
        public readonly FDTNamespaceTerminator resultMessage = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator resultStatus = new FDTNamespaceTerminator();
        
        public FDTUserMessage() : 
                base()
        {
        }
    }
}
