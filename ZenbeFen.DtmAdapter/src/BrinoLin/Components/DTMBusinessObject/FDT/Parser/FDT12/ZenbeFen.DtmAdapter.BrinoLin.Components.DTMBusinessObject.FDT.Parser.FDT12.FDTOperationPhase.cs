/*
 * Root-level node with a single operationPhase terminator and no nodeId. It overrides GetSchemas
 * and GetEmptyDocument, which most nodes here do not, to supply its schema list and a starter XML
 * document.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    public class FDTOperationPhase : FDTNamespaceNode
    {
        /// <summary>
        /// The one schema listed matches the x-schema default namespace on the root element of
        /// _EmptyDocument.
        /// </summary>
        private static readonly string[] _Schemas = new string[] {
                "FDTOperationPhaseSchema.xml"};
        
        /// <summary>
        /// Skeleton returned when a fresh document is needed: the operation phase schema's FDT root
        /// with its operationPhase attribute.
        /// </summary>
        private static readonly string _EmptyDocument = "<?xml version=\"1.0\"?><FDT xmlns=\"x-schema:FDTOperationPhaseSchema.xml\" xmlns:fdt" +
            "=\"x-schema:FDTDataTypesSchema.xml\" operationPhase=\"engineering\"/>";
        
        public readonly FDTNamespaceTerminator operationPhase = new FDTNamespaceTerminator();
        
        public FDTOperationPhase() : 
                base()
        {
        }
        
        public override string[] GetSchemas()
        {
            return _Schemas;
        }
        
        /// <summary>
        /// Returns the same constant string on every call, so each fresh document starts in the
        /// engineering phase.
        /// </summary>
        public override string GetEmptyDocument()
        {
            return _EmptyDocument;
        }
    }
}
