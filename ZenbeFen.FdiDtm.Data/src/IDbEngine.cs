/*
 * Declares the data layer contracts: the settings a database engine reads when opening
 * connections, the query operations DbEngine implements, and the logger it is given.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.Infrastructure;
using ZenbeFen.FdiDtm.Data.Queries;

namespace ZenbeFen.FdiDtm.Data
{
    /// <summary>
    /// DbEngine reads these three values each time it opens a connection, to build the connection
    /// string.
    /// </summary>
    internal interface IDbEngineSettings
    {
        bool ReadOnly { get; }

        bool UsePassword { get; }

        string DatabasePath { get; }
    }

    /// <summary>
    /// DbEngine.GetDocuments is not part of this contract, so callers holding only IDbEngine cannot
    /// reach it.
    /// </summary>
    internal interface IDbEngine
    {
        DbDeviceType GetDeviceType(Guid identifier);

        IEnumerable<DbDeviceType> GetDeviceTypes();

        /// <summary>
        /// A null language returns the rows of every culture; otherwise only that culture and
        /// en-US.
        /// </summary>
        IEnumerable<DbTranslation> GetTranslations(string key, string language = null);

        Dictionary<string, string> GetOptions();

        DbSupportedUip GetSupportedUip(Guid deviceTypeGuid, Guid uipGuid);

        IEnumerable<DbUipInformation> GetDbUipsInformation(Guid uipId);
    }

    /// <summary>
    /// Each level has an enabled flag and overloads taking a context object with either a message
    /// or a format string and arguments; error and warning also take an exception.
    /// </summary>
    internal interface IDbLogger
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
