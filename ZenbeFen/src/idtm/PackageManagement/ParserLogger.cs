/*
 * Collects log calls in memory instead of writing them anywhere. Each of the four level methods
 * passes to AppendLog, which adds one LogMessage to the public Messages list in call order.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.idtm.JsonTypes;

namespace ZenbeFen.idtm.PackageManagement
{
    public class ParserLogger : ILoggerFacade
    {
        public List<LogMessage> Messages;

        public ParserLogger()
        {
            Messages = new List<LogMessage>();
        }

        public void Debug(object context, string message, Exception exception = null)
        {
            AppendLog(context, LogLevel.Debug, message, exception);
        }

        public void Info(object context, string message, Exception exception = null)
        {
            AppendLog(context, LogLevel.Info, message, exception);
        }

        public void Warn(object context, string message, Exception exception = null)
        {
            AppendLog(context, LogLevel.Warn, message, exception);
        }

        public void Error(object context, string message, Exception exception = null)
        {
            AppendLog(context, LogLevel.Error, message, exception);
        }

        private void AppendLog(object context, LogLevel level, string text, Exception exception = null)
        {
            // Debug and Info carry the Info code; Warn and Error carry Undefined.
            var errorCode = level == LogLevel.Debug || level == LogLevel.Info ? idtmAppError.Info : idtmAppError.Undefined;

            LogMessage msg;
            if (exception == null)
            {
                msg = new LogMessage(level, errorCode, text);
            }
            else
            {
                // The exception is appended through its ToString, so the text also holds its type,
                // message and stack trace.
                msg = new LogMessage(level, errorCode, $"{text}, exception {exception}");
            }
            
            Messages.Add(msg);
        }
    }
}
