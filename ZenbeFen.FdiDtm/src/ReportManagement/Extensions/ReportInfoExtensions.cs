using System.Linq;
using Fdt.Dtm.Reporting;

namespace ZenbeFen.FdiDtm.ReportManagement.Extensions
{
    internal static class ReportInfoExtensions
    {
        /// <summary>True when the DTM offers a report with the given id (e.g. the one of a user interface function).</summary>
        public static bool ContainsReportId(this ReportInfo reportInfo, int reportId)
        {
            return reportInfo?.ReportTypes?.Any(report => report.Id == reportId) ?? false;
        }
    }
}
