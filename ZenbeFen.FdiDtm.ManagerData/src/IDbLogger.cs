/*
 * Declares a logging contract with error, warning, info and verbose levels. Each level has an
 * enabled flag and overloads that take either a plain message or a format string with arguments.
 * Only error and warning add overloads that carry an exception. Every method takes a context
 * object as its first argument.
 */
using System;

namespace ZenbeFen.FdiDtm.ManagerData
{
    interface IDbLogger
    {
        bool IsLogErrorEnabled { get; }

        bool IsLogInfoEnabled { get; }

        bool IsLogVerboseEnabled { get; }

        bool IsLogWarningEnabled { get; }

        void LogError(object context, string message);

        void LogError(object context, Exception exception, string message);

        void LogError(object context, string messageFormat, params object[] args);

        void LogError(object context, Exception exception, string messageFormat, params object[] args);

        void LogInfo(object context, string message);

        void LogInfo(object context, string messageFormat, params object[] args);

        void LogVerbose(object context, string message);

        void LogVerbose(object context, string messageFormat, params object[] args);

        void LogWarning(object context, string message);

        void LogWarning(object context, Exception exception, string message);

        void LogWarning(object context, string messageFormat, params object[] args);

        void LogWarning(object context, Exception exception, string messageFormat, params object[] args);
    }
}
