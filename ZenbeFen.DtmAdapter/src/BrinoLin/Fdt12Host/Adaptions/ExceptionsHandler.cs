using System;
using System.Globalization;
using System.Reflection;
using System.Text;
using Jigfdt.Fdt100;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.Adaptions
{
    /// <summary>
    /// Reports an exception of the host: a report of the exception and all its inner exceptions goes to the DTM's log
    /// and, when asked to be shown, to the frame's OnErrorMessage (once Environment has handed in the frame). Port of
    /// the transparent proxy's handler, with the DTM's logger where that one falls back to the Windows event log.
    /// </summary>
    internal sealed class ExceptionsHandler
    {
        /// <summary>The frame (set by Environment); reports are shown through its IDtmEvents.</summary>
        public object _FrameApplication;

        private readonly IDtmAdapterEnvironment _Env;

        public ExceptionsHandler(IDtmAdapterEnvironment env)
        {
            _Env = env;
            _FrameApplication = null;
        }

        /// <summary>
        /// Logs the report; if <paramref name="showMessage"/> is set, also sends it to the frame. If
        /// <paramref name="propagateException"/> is set, rethrows the innermost exception.
        /// </summary>
        public void ProcessExceptionHandling(MethodBase method, Exception ex, bool showMessage, bool propagateException)
        {
            var report = new StringBuilder();
            var innermost = ex;
            while (innermost.InnerException != null)
            {
                innermost = innermost.InnerException;
            }

            report.AppendFormat(CultureInfo.InvariantCulture, "Critical error \"{0}\", {1:HH:mm:ss.fff} {1:d}{2}", innermost.Message, DateTime.Now, Environment.NewLine);
            report.AppendFormat(CultureInfo.InvariantCulture, "iDTM Platform Version: {0}{1}", typeof(ExceptionsHandler).Assembly.GetName().Version, Environment.NewLine);
            for (var level = ex; level != null; level = level.InnerException)
            {
                AppendLevel(report, level, method, level == ex);
            }

            _Env?.Logger?.LogError(this, ex, "{0}", report.ToString());

            if (showMessage && _FrameApplication is IDtmEvents frameCallback)
            {
                frameCallback.OnErrorMessage(_Env?.DtmAdapterSystemTag, report.ToString());
            }

            if (propagateException)
            {
                throw innermost;
            }
        }

        /// <summary>One section per exception level; the stack trace only with the innermost one.</summary>
        private static void AppendLevel(StringBuilder report, Exception ex, MethodBase method, bool first)
        {
            report.AppendLine(first
                ? "---------------------------------------------------------------------------"
                : "--------------------   Raised because of   --------------------------------");
            report.AppendFormat(CultureInfo.InvariantCulture, "Type   : {0}{1}", ex.GetType(), Environment.NewLine);
            report.AppendFormat(CultureInfo.InvariantCulture, "Message: {0}{1}", ex.Message, Environment.NewLine);
            var site = ex.TargetSite ?? method;
            if (site != null)
            {
                report.AppendFormat(CultureInfo.InvariantCulture, "Class  : {0}{1}", site.DeclaringType?.FullName, Environment.NewLine);
                report.AppendFormat(CultureInfo.InvariantCulture, "Method : {0}{1}", site.Name, Environment.NewLine);
            }

            if (ex.InnerException == null)
            {
                report.AppendFormat(CultureInfo.InvariantCulture, "Stack Trace:{1}{0}{1}", ex.StackTrace, Environment.NewLine);
            }
        }
    }
}
