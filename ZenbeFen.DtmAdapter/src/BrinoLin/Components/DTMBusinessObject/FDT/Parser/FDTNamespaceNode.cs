namespace ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.FDT.Parser
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// A node of an FDT 1.2 schema: its fields are the node's child nodes and attributes (terminators). A node that is
    /// the root of a document names the schemas the document is checked against.
    /// </summary>
    [ComVisibleAttribute(false)]
    public abstract class FDTNamespaceNode
    {
        /// <summary>
        /// The schema files (in the frame's schema path) that a document with this root follows; null for a node that is
        /// no document root.
        /// </summary>
        public virtual string[] GetSchemas()
        {
            return null;
        }

        /// <summary>A minimal document with this root; null for a node that is no document root.</summary>
        public virtual string GetEmptyDocument()
        {
            return null;
        }
    }

    /// <summary>An attribute or text leaf of an FDT 1.2 schema node.</summary>
    [ComVisibleAttribute(false)]
    public sealed class FDTNamespaceTerminator
    {
    }
}
