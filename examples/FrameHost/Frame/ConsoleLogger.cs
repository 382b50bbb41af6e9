// Stand-in for the frame's logging (FDT Common Components IDtmLogger): writes each line to the console.
using System;
using System.Globalization;
using Fdt.Dtm.CommonComponent.Contract;

namespace FrameHost.Frame
{
    /// <summary>
    /// Level is the only filter: each Log call passes a fixed rank (0 error, 1 warning, 2 info, 3
    /// verbose), and Write drops it when that rank is above Level.
    /// </summary>
    public sealed class ConsoleLogger : IDtmLogger
    {
        /// <summary>0 = errors, 1 = warnings, 2 = information, 3 = verbose.</summary>
        public int Level { get; set; } = 1;

        /// <summary>
        /// With the default Level 1, only errors and warnings are enabled; a negative Level turns
        /// off every kind, errors included.
        /// </summary>
        public bool IsLogErrorEnabled => Level >= 0;
        public bool IsLogWarningEnabled => Level >= 1;
        public bool IsLogInfoEnabled => Level >= 2;
        public bool IsLogVerboseEnabled => Level >= 3;

        public void LogError(object context, string messageFormat, params object[] args) => Write(0, "ERROR", context, null, messageFormat, args);
        public void LogError(object context, Exception exception, string messageFormat, params object[] args) => Write(0, "ERROR", context, exception, messageFormat, args);
        public void LogWarning(object context, string messageFormat, params object[] args) => Write(1, "WARN", context, null, messageFormat, args);
        public void LogWarning(object context, Exception exception, string messageFormat, params object[] args) => Write(1, "WARN", context, exception, messageFormat, args);
        public void LogInfo(object context, string messageFormat, params object[] args) => Write(2, "INFO", context, null, messageFormat, args);
        public void LogInfo(object context, Exception exception, string messageFormat, params object[] args) => Write(2, "INFO", context, exception, messageFormat, args);
        /// <summary>
        /// Verbose lines carry the label DEBUG, not VERBOSE.
        /// </summary>
        public void LogVerbose(object context, string messageFormat, params object[] args) => Write(3, "DEBUG", context, null, messageFormat, args);
        public void LogVerbose(object context, Exception exception, string messageFormat, params object[] args) => Write(3, "DEBUG", context, exception, messageFormat, args);

        private void Write(int level, string kind, object context, Exception exception, string messageFormat, object[] args)
        {
            // Example: Level 1 and LogInfo (rank 2) gives 2 > 1, so the line is dropped before any
            // formatting is done.
            if (level > Level)
            {
                return;
            }
            // A null format is printed as an empty message, not as an error.
            var message = messageFormat ?? string.Empty;
            // Without arguments the format is not applied, so literal braces in the text are
            // printed as they are.
            if (args != null && args.Length > 0)
            {
                try
                {
                    // Invariant culture makes numbers and dates look the same whatever the
                    // machine's culture is.
                    message = string.Format(CultureInfo.InvariantCulture, message, args);
                }
                catch (FormatException)
                {
                    // On a bad format the raw text is kept and the arguments are appended.
                    // Example: "value {1}" with the single argument 5 gives "value {1} 5".
                    message += " " + string.Join(", ", args);
                }
            }
            // A string context is used as it is, a Type gives its own name, and any other object
            // gives its runtime type's name. A null context leaves the source empty.
            var source = context as string ?? (context as Type ?? context?.GetType())?.Name;
            // Output goes to standard error, so it stays apart from the program's own
            // standard-output lines. An exception shows only its type name and message, with no
            // stack trace.
            Console.Error.WriteLine($"  [{kind}] {source}: {message}{(exception == null ? string.Empty : " (" + exception.GetType().Name + ": " + exception.Message + ")")}");
        }
    }
}
