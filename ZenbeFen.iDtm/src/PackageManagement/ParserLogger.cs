/*
 * Collects parser log entries in memory rather than writing them anywhere. Info and Error both go
 * through AppendLog, which picks an error code from the level and adds one LogMessage to the
 * public Messages list for callers to read afterwards.
 */
using ZenbeFen.iDtm.JsonTypes;
using System;
using System.Collections.Generic;

namespace ZenbeFen.iDtm.PackageManagement
{
    public class ParserLogger
    {
        public List<LogMessage> Messages;

        public ParserLogger()
        {
            Messages = new List<LogMessage>();
        }

        public void Info(object context, string message, Exception exception = null)
        {
            AppendLog(context, LogLevel.Info, message, exception);
        }

        public void Error(object context, string message, Exception exception = null)
        {
            AppendLog(context, LogLevel.Error, message, exception);
        }

        private void AppendLog(object context, LogLevel level, string text, Exception exception = null)
        {
            IDtmError err;
            // Debug and Info map to IDtmError.Info; every other level, Error included, gets
            // IDtmError.Undefined.
            switch (level)
            {
                case LogLevel.Debug:
                case LogLevel.Info:
                {
                    err = IDtmError.Info;
                    break;
                }

                default:
                {
                    err = IDtmError.Undefined;
                    break;
                }
            }

            // With an exception, its string form is appended to the text, so "bad file" becomes
            // "bad file, exception " followed by the exception's text.
            LogMessage message = exception == null
                ? new LogMessage(level, err, text)
                : new LogMessage(level, err, string.Format("{0}, exception {1}", text, exception));

            Messages.Add(message);
        }
    }
}
