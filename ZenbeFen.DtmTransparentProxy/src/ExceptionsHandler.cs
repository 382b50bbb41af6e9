using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using Jigfdt.Fdt100;
using System.Diagnostics;
using System.Globalization;

namespace ZenbeFen.DtmTransparentProxy
{
    /// <summary>
    /// The public fields are what make host reporting possible. If _FrameApplication stays null or
    /// lacks IDtmEvents, messages go to the Windows event log instead.
    /// </summary>
    [ComVisible(false)]
	public sealed class ExceptionsHandler
	{
        public object _FrameApplication;
        public string _SystemTag;

		public ExceptionsHandler()
		{
            _FrameApplication = null;
            _SystemTag = null;
		}

        /// <summary>
        /// Process exception with default configuration.
        /// </summary>
        /// <param name="method">Current method / MemberInfo</param>
        /// <param name="ex">Exception to process.</param>
        public void ProcessExceptionHandling( MethodBase method, Exception ex )
        {
            // The method is passed as null, so the method name appears only when the exception has
            // its own target site.
            ProcessExceptionHandling(null, ex, true, true);
        }

		/// <summary>
		/// Builds a report of the exception and all its inner exceptions. If showMessage is set,
		/// sends it to the host or the event log. If propagateException is set, rethrows the
		/// innermost exception.
		/// </summary>
		public void ProcessExceptionHandling( MethodBase method, Exception ex, bool showMessage, bool propagateException )
		{
			StringBuilder exceptionInformation = new StringBuilder();

            // Get most internal exception information.
            string message = ExtractMostInnerMessage(ex);
            DateTime dt = DateTime.Now;


            // To support multiple exception levels we process all of them.

            // Show overview
            exceptionInformation.AppendFormat(NumberFormatInfo.CurrentInfo,
                "Critical error \"{0}\", {1}:{2}:{3}.{4} {5}{6}",
                message,
                dt.Hour,
                dt.Minute,
                dt.Second,
                dt.Millisecond,
                dt.ToShortDateString(),
                Environment.NewLine);
            exceptionInformation.AppendFormat(NumberFormatInfo.CurrentInfo, "iDTM Platform Version: {0}", typeof(ExceptionsHandler).Assembly.GetName().Version);

            // Show first exception.
            formatExceptionInformation(exceptionInformation, ex, method, true);

            // Continue with inner exceptions.
            while(ex.InnerException != null)
            {
                // After this loop ex is the innermost exception, and that is the one rethrown
                // below.
                ex = ex.InnerException;
                formatExceptionInformation(exceptionInformation, ex, method, false);
            }


			/*
			 * For debug purpose the error message will be shown anytime.
			 */
			if(showMessage)
			{

				// Try to use available IFDT12Events interface.
				IDtmEvents frameCallback = _FrameApplication as IDtmEvents;
				if( frameCallback != null )
				{
					frameCallback.OnErrorMessage(_SystemTag, exceptionInformation.ToString());
				}
				else
				{
     				string source = "BrinoLin";
    				string log = "Application";

    				// Creating an event source needs administrator rights. Without them, this call
    				// throws out of the error handler itself.
    				if( !EventLog.SourceExists(source))
					{
					    EventLog.CreateEventSource(source, log);
					}

    				EventLog elog = new EventLog();
    				elog.Source = source;
    				elog.Log = log;
    				elog.WriteEntry(exceptionInformation.ToString(), EventLogEntryType.Error);
				}
			}

			/* Inform about weaknesses within logic tree  */
			if (propagateException)
			{
				// This throws the innermost exception, not the one passed in, and the original
				// stack trace is reset.
				throw ex;
			}
		}

        /// <summary>
        /// Dig down to the most internal exception information.
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private string ExtractMostInnerMessage(Exception ex)
        {
            string message = String.Empty;

            // Process InnerException as long as we are able to.
            if (ex != null)
            {
                // Get next original exception.
                Exception originalException = ex;
                while (originalException.InnerException != null)
                {
                    originalException = originalException.InnerException;
                }

                message = originalException.Message;
            }

            return message;
        }

        /// <summary>
        /// Appends one section for one exception level. The stack trace is added only to the
        /// innermost level.
        /// </summary>
        private void formatExceptionInformation(StringBuilder exceptionInformation, Exception ex,
            MethodBase additionalMethodInfo, bool firstException)
        {
            // Get exception information.
            string strException = String.Empty;
            // Falls back to the caller's method when the exception has no target site or reading
            // it failed.
            MethodBase TargetSite = null;
            try
            {
                TargetSite = ex.TargetSite;
            }
            catch (Exception exceptionDetails)
            {
                strException = exceptionDetails.Message;
            }

            // Try to re-use external information
            if (TargetSite == null)
            {
                TargetSite = additionalMethodInfo;
            }

            // Test output available
            if (strException != null)
            {
                exceptionInformation.Append(strException);
            }

            // Show different header
            // ---------------------------------------------------------------------------
            // --------------------   Raised because of   --------------------------------
            // ---------------------------------------------------------------------------
            if (firstException)
            {
                exceptionInformation.Append("---------------------------------------------------------------------------");
            }
            else
            {
                exceptionInformation.Append("--------------------   Raised because of   --------------------------------");
            }

            exceptionInformation.Append(Environment.NewLine);

            // Type of Exception (GetObjectData)
            exceptionInformation.AppendFormat(NumberFormatInfo.CurrentInfo,
                "Type   : {0}{1}",
                ex.GetType(),
                Environment.NewLine);

            // Exception message: e.g. "Object Reference..."
            exceptionInformation.AppendFormat(NumberFormatInfo.CurrentInfo,
                "Message: {0}{1}",
                ex.Message,
                Environment.NewLine);

            // TargetSite is e.g. Void ExportDTM(System.String, IFDT12Container)
            if (TargetSite != null)
            {
                exceptionInformation.AppendFormat(NumberFormatInfo.CurrentInfo,
                    "Class  : {0}{1}",
                    TargetSite.DeclaringType.FullName,
                    Environment.NewLine);
            }

            // Method information (may be rubbish).
            if (TargetSite != null)
            {
                exceptionInformation.AppendFormat(NumberFormatInfo.CurrentInfo,
                    "Method : {0}{1}",
                    TargetSite.Name,
                    Environment.NewLine);
            }

            // Display the source lines that generated the exception.
            StringBuilder StackTraceLastLine = new StringBuilder();
            bool sourceProvided = false;
            if (ex.StackTrace != null)
            {
                // Keeps only the part from the last directory separator onward. For a trace ending
                // in "C:\src\A.cs:line 5" this gives "..\A.cs:line 5".
                int iFound = ex.StackTrace.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                if (iFound > 0)
                {
                    StackTraceLastLine.Append("..");
                    StackTraceLastLine.Append(ex.StackTrace.Remove(0, iFound));
                    sourceProvided = true;
                }
            }

            if (sourceProvided == true)
            {
                exceptionInformation.AppendFormat(NumberFormatInfo.CurrentInfo,
                    "Source : {0}{1}", StackTraceLastLine,
                    Environment.NewLine);
            }

            // Display the stack trace
            // Append stack trace if no more exceptions are nested.
            if (ex.InnerException == null)
            {
                exceptionInformation.AppendFormat(NumberFormatInfo.CurrentInfo,
                    "-----------------------------------------------------------------------------" +
                    "{1}Stack Trace:{1}{0}{1}",
                    ex.StackTrace,
                    Environment.NewLine);
            }
        }
	}
}
