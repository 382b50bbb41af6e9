/*
 * Writes each log call to standard output as one line prefixed with its level, for example "Error:
 * Error migration". When an exception is given, a second line follows with its text.
 */
using System;
using ZenbeFen.DtmManager.Environment.Interfaces;

namespace ZenbeFen.DtmManager.Application.Infrastructure
{
    internal class ConsoleLogger : ILoggerFacade
    {
        public void Error(string message, Exception exception = null)
        {
            Log("Error: "+ message, exception);
        }

        public void Info(string message, Exception exception = null)
        {
            Log("Info: " + message, exception);
        }

        public void Warn(string message, Exception exception = null)
        {
            Log("Warn: " + message, exception);
        }

        public void Debug(string message, Exception exception = null)
        {
            Log("Debug: " + message, exception);
        }

        /// <summary>
        /// The exception line uses the exception's ToString, which includes its type, message and
        /// stack trace.
        /// </summary>
        private static void Log(string message, Exception exception)
        {
            Console.WriteLine(message);
            if (exception != null)
            {
                Console.WriteLine("Exception: " + exception);
            }
        }
    }
}
