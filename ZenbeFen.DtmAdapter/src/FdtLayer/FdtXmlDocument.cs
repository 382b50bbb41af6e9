/*
 * Records parsing error text; HasParsingErrors is true whenever that text is not null.
 */
using JetBrains.Annotations;

namespace ZenbeFen.DtmAdapter.FdtLayer
{  
    abstract partial class FdtXmlDocument
    {
        public string ParsingErrors { get; protected set; }

        public bool HasParsingErrors
        {
            get { return ParsingErrors != null; }
        }
    }
}
