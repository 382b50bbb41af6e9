/*
 * Routes logging calls to a single log4net logger, configured from "log4net.config" in the
 * application base directory. Each level method passes the message and the optional exception
 * straight through.
 */
using System;
using System.IO;
using System.Reflection;
using ZenbeFen.DtmManager.Environment.Interfaces;
using log4net;
using log4net.Config;

namespace ZenbeFen.DtmManager.Solutions
{
    public class Log4NetLoggerFacade : ILoggerFacade
    {
        private readonly ILog _Logger;

        public Log4NetLoggerFacade()
        {
            // The logger name comes from the declaring type, so entries appear under
            // Log4NetLoggerFacade.
            _Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            // Configuration runs in the constructor, so every new instance reloads the file and
            // applies it to log4net as a whole.
            XmlConfigurator.Configure(new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
        }

        public void Error(string message, Exception exception = null)
        {
            _Logger.Error(message, exception);
        }

        public void Info(string message, Exception exception = null)
        {
            _Logger.Info(message, exception);
        }

        public void Warn(string message, Exception exception = null)
        {
            _Logger.Warn(message, exception);
        }

        public void Debug(string message, Exception exception = null)
        {
            _Logger.Debug(message, exception);
        }
    }
}
