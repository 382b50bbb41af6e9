using System;

using ZenbeFen.DtmAdapter.BrinoLin.Components.ComponentConnection.Contract.Communication.AccessPoint.Tags;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DtmSemantic;

using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.DtmAdapter.BrinoLin.Fdt12Host.ExecutionEngineComponents
{
    /// <summary>
    /// This logger class is needed to log only informations allowed by logging
    /// level specified in the configuration.
    /// </summary>
    internal static class ExecutionEngineLog
    {
        /// <summary>
        /// Flag to switch off logging in production dll.
        /// </summary>
        public static Boolean ExplicitlyEnabled { get; set; }

        /// <summary>
        /// Mapping of verbose logging to the FDT-DTM logging layer.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Verbose(IDtmLogger logger, Object o, String message)
        {
            // Logging is off unless ExplicitlyEnabled has been set, so a configured logger alone
            // produces no output. A null logger is skipped silently rather than raising.
            if (ExplicitlyEnabled && logger != null)
            {
                // The logger receives the message unchanged; building the message string is still
                // paid by the caller even when nothing is logged.
                logger.LogVerbose(o, message);
            }
        }

        /// <summary>
        /// Mapping of verbose logging to the FDT-DTM logging layer.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Verbose(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // Same gate as the plain overload: both the enable flag and a non-null logger are
            // required.
            if (ExplicitlyEnabled && logger != null)
            {
                // The exception is appended by string concatenation, so its ToString text (type,
                // message and stack) follows the message with no separator. A null exception adds
                // nothing.
                logger.LogVerbose(o, message + exception);
            }
        }

        /// <summary>
        /// Mapping of trace logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'trace', therefore the log
        /// message is classified as 'verbose'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Trace(IDtmLogger logger, Object o, String message)
        {
            // Trace has no level of its own in FDT 1.2, so it shares the verbose gate and output.
            // Turning verbose off also silences trace.
            Verbose(logger, o, message);
        }

        /// <summary>
        /// Mapping of trace logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'trace', therefore the log
        /// message is classified as 'verbose'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Trace(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // Routed through the verbose overload that appends the exception text.
            Verbose(logger, o, message, exception);
        }

        /// <summary>
        /// Mapping of debug logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'debug', therefore the log
        /// message is classified as 'verbose'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Debug(IDtmLogger logger, Object o, String message)
        {
            // Debug collapses onto verbose for the same reason as trace.
            Verbose(logger, o, message);
        }

        /// <summary>
        /// Mapping of debug logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'debug', therefore the log
        /// message is classified as 'verbose'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Debug(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // Routed through the verbose overload that appends the exception text.
            Verbose(logger, o, message, exception);
        }

        /// <summary>
        /// Mapping of info logging to the FDT-DTM logging layer.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Info(IDtmLogger logger, Object o, String message)
        {
            // Info is a native level, so it goes straight to LogInfo under the common gate.
            if (ExplicitlyEnabled && logger != null)
            {
                logger.LogInfo(o, message);
            }
        }

        /// <summary>
        /// Mapping of info logging to the FDT-DTM logging layer.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Info(IDtmLogger logger, Object o, Object message)
        {
            // Object overload for messages built lazily; ToString is called only after the gate
            // passes, so formatting is skipped when logging is off. A null message throws here
            // once logging is enabled.
            if (ExplicitlyEnabled && logger != null)
            {
                // The conversion happens at this point, not in the caller, which is what defers
                // the cost.
                logger.LogInfo(o, message.ToString());
            }
        }

        /// <summary>
        /// Mapping of info logging to the FDT-DTM logging layer.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Info(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // The exception text is concatenated directly after the message with no separator.
            if (ExplicitlyEnabled && logger != null)
            {
                logger.LogInfo(o, message + exception);
            }
        }

        /// <summary>
        /// Mapping of notice logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'notice', therefore the log
        /// message is classified as 'verbose'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Notice(IDtmLogger logger, Object o, String message)
        {
            // Notice maps to verbose, not info, so it is only visible at the verbose level.
            Verbose(logger, o, message);
        }

        /// <summary>
        /// Mapping of notice logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'notice', therefore the log
        /// message is classified as 'verbose'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Notice(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // Routed through the verbose overload that appends the exception text.
            Verbose(logger, o, message, exception);
        }

        /// <summary>
        /// Mapping of warn logging to the FDT-DTM logging layer.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Warn(IDtmLogger logger, Object o, String message)
        {
            // Warnings go to LogWarning under the common gate.
            if (ExplicitlyEnabled && logger != null)
            {
                logger.LogWarning(o, message);
            }
        }

        /// <summary>
        /// Mapping of warn logging to the FDT-DTM logging layer.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Warn(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // The exception text is concatenated directly after the message.
            if (ExplicitlyEnabled && logger != null)
            {
                logger.LogWarning(o, message + exception);
            }
        }

        /// <summary>
        /// Mapping of error logging to the FDT-DTM logging layer.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Error(IDtmLogger logger, Object o, String message)
        {
            // Only this overload also checks IsLogErrorEnabled. The overload taking an exception
            // does not, so the two can behave differently when error logging is disabled on the
            // logger.
            if (ExplicitlyEnabled && logger != null && logger.IsLogErrorEnabled)
            {
                // Severe, Critical, Alert, Fatal and Emergency all reach this call through the
                // message-only path.
                logger.LogError(o, message);
            }
        }

        /// <summary>
        /// Mapping of error logging to the FDT-DTM logging layer.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Error(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // No IsLogErrorEnabled check here, unlike the message-only Error overload.
            if (ExplicitlyEnabled && logger != null)
            {
                // The exception text is appended directly after the message.
                logger.LogError(o, message + exception);
            }
        }

        /// <summary>
        /// Mapping of severe logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'severe', therefore the log
        /// message is classified as 'error'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Severe(IDtmLogger logger, Object o, String message)
        {
            // Severe has no FDT 1.2 level and is logged as an error, so it inherits the
            // IsLogErrorEnabled check of Error.
            Error(logger, o, message);
        }

        /// <summary>
        /// Mapping of severe logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'severe', therefore the log
        /// message is classified as 'error'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Severe(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // Uses the exception overload of Error, which skips the IsLogErrorEnabled check.
            Error(logger, o, message, exception);
        }

        /// <summary>
        /// Mapping of critical logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'critical', therefore the log
        /// message is classified as 'error'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Critical(IDtmLogger logger, Object o, String message)
        {
            // Critical is logged as an error through the message-only path.
            Error(logger, o, message);
        }

        /// <summary>
        /// Mapping of critical logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'critical', therefore the log
        /// message is classified as 'error'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Critical(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // Uses the exception overload of Error.
            Error(logger, o, message, exception);
        }

        /// <summary>
        /// Mapping of alert logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'alert', therefore the log
        /// message is classified as 'error'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Alert(IDtmLogger logger, Object o, String message)
        {
            // Alert is logged as an error through the message-only path.
            Error(logger, o, message);
        }

        /// <summary>
        /// Mapping of alert logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'alert', therefore the log
        /// message is classified as 'error'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Alert(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // Uses the exception overload of Error.
            Error(logger, o, message, exception);
        }

        /// <summary>
        /// Mapping of fatal logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'fatal', therefore the log
        /// message is classified as 'error'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Fatal(IDtmLogger logger, Object o, String message)
        {
            // Fatal is logged as an error through the message-only path.
            Error(logger, o, message);
        }

        /// <summary>
        /// Mapping of fatal logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'fatal', therefore the log
        /// message is classified as 'error'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Fatal(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // Uses the exception overload of Error.
            Error(logger, o, message, exception);
        }

        /// <summary>
        /// Mapping of emergency logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'emergency', therefore the log
        /// message is classified as 'error'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        public static void Emergency(IDtmLogger logger, Object o, String message)
        {
            // Emergency is logged as an error through the message-only path.
            Error(logger, o, message);
        }

        /// <summary>
        /// Mapping of emergency logging to the FDT-DTM logging layer.
        /// Note: FDT1.2 is not able to handle 'emergency', therefore the log
        /// message is classified as 'error'.
        /// </summary>
        /// <param name="o">Instance generating the log.</param>
        /// <param name="message">Specific log message.</param>
        /// <param name="exception">Exception to log.</param>
        public static void Emergency(IDtmLogger logger, Object o, String message, Exception exception)
        {
            // Uses the exception overload of Error.
            Error(logger, o, message, exception);
        }
    }
}
