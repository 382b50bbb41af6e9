/*
 * Logging interface with one method per severity level. Each method takes a context object, a
 * message and an optional exception that defaults to null.
 */
using System;

namespace ZenbeFen.idtm.PackageManagement
{
    public interface ILoggerFacade
    {
        void Debug(object context, string message, Exception exception = null);
        void Info(object context, string message, Exception exception = null);
        void Warn(object context, string message, Exception exception = null);
        void Error(object context, string message, Exception exception = null);
    }
}
