/*
 * Implements the DTM logger so that every log call does nothing and every level reports itself
 * disabled, which lets code log without checking for a missing logger.
 */
using System;
using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.FdiDtm.Core
{
    /// <summary>Logger that drops everything; used where no environment (or a released one) gives a logger.</summary>
    public sealed class NullLogger : IDtmLogger
    {
        /// <summary>
        /// All four level checks return false, so callers that test them first skip formatting
        /// their messages.
        /// </summary>
        public bool IsLogErrorEnabled => false;
        public bool IsLogWarningEnabled => false;
        public bool IsLogInfoEnabled => false;
        public bool IsLogVerboseEnabled => false;
        /// <summary>
        /// Format strings, arguments and exceptions are all ignored, so a malformed format never
        /// throws here.
        /// </summary>
        public void LogError(object context, string messageFormat, params object[] args) { }
        public void LogError(object context, Exception exception, string messageFormat, params object[] args) { }
        public void LogWarning(object context, string messageFormat, params object[] args) { }
        public void LogWarning(object context, Exception exception, string messageFormat, params object[] args) { }
        public void LogInfo(object context, string messageFormat, params object[] args) { }
        public void LogInfo(object context, Exception exception, string messageFormat, params object[] args) { }
        public void LogVerbose(object context, string messageFormat, params object[] args) { }
        public void LogVerbose(object context, Exception exception, string messageFormat, params object[] args) { }
    }
}
