/*
 * Wrapper around one FDTUserInformation child that adds xmlns, fdt and nodeId terminators and
 * overrides GetSchemas to list both the user information and data types schema files.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    public class FDTUserInformation_ : FDTNamespaceNode
    {
        private static readonly string[] _Schemas = new string[] {
                "FDTUserInformationSchema.xml",
                "FDTDataTypesSchema.xml"};
        
        public readonly FDTNamespaceTerminator xmlns = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator fdt = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        public readonly FDTUserInformation FDTUserInformation = new FDTUserInformation();
        
        public FDTUserInformation_() : 
                base()
        {
        }
        
        public override string[] GetSchemas()
        {
            // Hands back the shared static array itself, so callers must not write to its
            // elements.
            return _Schemas;
        }
    }
}
