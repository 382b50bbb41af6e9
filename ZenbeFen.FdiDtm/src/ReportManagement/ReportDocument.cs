using System.Xml.Linq;

namespace ZenbeFen.FdiDtm.ReportManagement
{
    /// <summary>
    /// The report documents the DTM generates are XHTML; readers of a report (the DTM adapter's documentation) find
    /// their elements in this namespace.
    /// </summary>
    internal static class ReportDocument
    {
        public static readonly XNamespace Xhtml = "http://www.w3.org/1999/xhtml";
    }
}
