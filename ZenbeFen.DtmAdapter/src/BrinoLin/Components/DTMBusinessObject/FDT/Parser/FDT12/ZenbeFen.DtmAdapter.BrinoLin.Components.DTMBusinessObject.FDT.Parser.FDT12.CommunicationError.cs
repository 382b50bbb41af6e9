/*
 * Flat node of five terminator fields, nodeId, communicationError, tag, errorCode and descriptor,
 * with no nested nodes.
 */
namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser.FDT12
{
    using System.Runtime.InteropServices;
    
    [ComVisibleAttribute(false)]
    public class CommunicationError : FDTNamespaceNode
    {
        public readonly FDTNamespaceTerminator nodeId = new FDTNamespaceTerminator();
        /// <summary>
        /// C# forbids a member named exactly like its enclosing type, so this field compiles only
        /// because its first letter is lowercase; renaming it to CommunicationError would break the
        /// build.
        /// </summary>
        public readonly FDTNamespaceTerminator communicationError = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator tag = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator errorCode = new FDTNamespaceTerminator();
        public readonly FDTNamespaceTerminator descriptor = new FDTNamespaceTerminator();
        
        public CommunicationError() : 
                base()
        {
        }
    }
}
