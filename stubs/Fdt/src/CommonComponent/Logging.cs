// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.Contract.IDtmLogger and
// Fdt.Dtm.CommonComponent.Infrastructure.Logging.DtmLogger (the DTM's log, handed on to the frame's trace).
namespace Fdt.Dtm.CommonComponent.Contract
{
    using System;

    /// <summary>The log of a DTM component. <c>context</c> names the writer (an object, a type or a text).</summary>
    public interface IDtmLogger
    {
        bool IsLogErrorEnabled { get; }
        bool IsLogWarningEnabled { get; }
        bool IsLogInfoEnabled { get; }
        bool IsLogVerboseEnabled { get; }
        void LogError(object context, string messageFormat, params object[] args);
        void LogError(object context, Exception exception, string messageFormat, params object[] args);
        void LogWarning(object context, string messageFormat, params object[] args);
        void LogWarning(object context, Exception exception, string messageFormat, params object[] args);
        void LogInfo(object context, string messageFormat, params object[] args);
        void LogInfo(object context, Exception exception, string messageFormat, params object[] args);
        void LogVerbose(object context, string messageFormat, params object[] args);
        void LogVerbose(object context, Exception exception, string messageFormat, params object[] args);
    }
}

namespace Fdt.Dtm.CommonComponent.Infrastructure.Logging
{
    using System;
    using System.Globalization;
    using Fdt.Dtm.CommonComponent.Contract;
    using Fdt.Frame;

    /// <summary>Which component of a DTM writes the log.</summary>
    public enum DtmLoggerInstanceType
    {
        FdtDtm,
        Adapter,
        Gui,
    }

    /// <summary>
    /// Writes log lines to the frame's <see cref="ITrace"/> once initialized, and to System.Diagnostics.Trace.
    /// </summary>
    public class DtmLogger : IDtmLogger
    {
        private ITrace _Trace;
        private string _Prefix = string.Empty;

        /// <summary>Lowest level written (Error &lt; Warning &lt; Information &lt; Verbose).</summary>
        public TraceEventType Level { get; set; } = TraceEventType.Information;

        public bool IsLogErrorEnabled => Level >= TraceEventType.Error;
        public bool IsLogWarningEnabled => Level >= TraceEventType.Warning;
        public bool IsLogInfoEnabled => Level >= TraceEventType.Information;
        public bool IsLogVerboseEnabled => Level >= TraceEventType.Verbose;

        public void Initialize(DtmLoggerInstanceType instanceType, Guid instanceId, string dtmRootPath, ITrace trace)
        {
            _Prefix = $"[{instanceType}:{instanceId}] ";
            _Trace = trace;
        }

        public void Close()
        {
            _Trace = null;
        }

        public void LogError(object context, string messageFormat, params object[] args) => Write(TraceEventType.Error, context, null, messageFormat, args);
        public void LogError(object context, Exception exception, string messageFormat, params object[] args) => Write(TraceEventType.Error, context, exception, messageFormat, args);
        public void LogWarning(object context, string messageFormat, params object[] args) => Write(TraceEventType.Warning, context, null, messageFormat, args);
        public void LogWarning(object context, Exception exception, string messageFormat, params object[] args) => Write(TraceEventType.Warning, context, exception, messageFormat, args);
        public void LogInfo(object context, string messageFormat, params object[] args) => Write(TraceEventType.Information, context, null, messageFormat, args);
        public void LogInfo(object context, Exception exception, string messageFormat, params object[] args) => Write(TraceEventType.Information, context, exception, messageFormat, args);
        public void LogVerbose(object context, string messageFormat, params object[] args) => Write(TraceEventType.Verbose, context, null, messageFormat, args);
        public void LogVerbose(object context, Exception exception, string messageFormat, params object[] args) => Write(TraceEventType.Verbose, context, exception, messageFormat, args);

        private void Write(TraceEventType type, object context, Exception exception, string messageFormat, object[] args)
        {
            if (type > Level)
            {
                return;
            }
            string classification = context is string text ? text : (context as Type ?? context?.GetType())?.FullName ?? string.Empty;
            string message = messageFormat ?? string.Empty;
            if (args != null && args.Length > 0)
            {
                try
                {
                    message = string.Format(CultureInfo.InvariantCulture, message, args);
                }
                catch (FormatException)
                {
                    message += " " + string.Join(", ", args);
                }
            }
            if (exception != null)
            {
                message += Environment.NewLine + exception;
            }
            _Trace?.TraceEvent(type, classification, _Prefix + message);
            System.Diagnostics.Trace.WriteLine($"{DateTime.Now:O} {type} {classification}: {_Prefix}{message}");
        }
    }
}

namespace Fdt.Frame
{
    using System.Runtime.Serialization;

    /// <summary>The frame's trace.</summary>
    public interface ITrace
    {
        void TraceEvent(TraceEventType eventType, string classification, string message, params ISerializable[] data);
        void TraceEvent(TraceEventType eventType, string classification, string message);
    }
}
