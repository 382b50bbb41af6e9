/*
 * Adapts the environment's logger to the database layer's logging interface. Each level check and
 * each log call reads the logger from the environment again, so it follows whatever logger the
 * environment currently holds. When that logger is null, level checks return false and log calls
 * do nothing.
 */
using System;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Data;
using ZenbeFen.Infrastructure.LightInject;
using Fdt.Dtm.CommonComponent.Contract;

namespace ZenbeFen.FdiDtm.DeviceModelManagement
{
  sealed internal class DbLogger : IDbLogger
  {
    private readonly IDtmServiceEnvironment _DtmEnvironment;

    public DbLogger([InjectAttribute] IDtmServiceEnvironment env)
    {
      _DtmEnvironment = env;
    }

    /// <summary>
    /// Not cached in the constructor, so a logger that the environment sets or replaces later is
    /// used.
    /// </summary>
    private IDtmLogger Logger
    {
      get { return _DtmEnvironment.Logger; }
    }

    /// <summary>
    /// The null test comes first so the flag is never read from a missing logger; the other three
    /// level properties follow the same pattern.
    /// </summary>
    public bool IsLogErrorEnabled
    {
      get { return Logger != null && Logger.IsLogErrorEnabled; }
    }

    public bool IsLogInfoEnabled
    {
      get { return Logger != null && Logger.IsLogInfoEnabled; }
    }

    public bool IsLogVerboseEnabled
    {
      get { return Logger != null && Logger.IsLogVerboseEnabled; }
    }

    public bool IsLogWarningEnabled
    {
      get { return Logger != null && Logger.IsLogWarningEnabled; }
    }

    /// <summary>
    /// Every log method forwards its arguments unchanged and skips the call when no logger is
    /// present.
    /// </summary>
    public void LogError(object context, string message)
    {
      if (Logger != null)
      {
        Logger.LogError(context, message);
      }
    }

    public void LogError(object context, Exception exception, string message)
    {
      if (Logger != null)
      {
        Logger.LogError(context, exception, message);
      }
    }

    /// <summary>
    /// The format and arguments are passed through unformatted; how they are combined is left to
    /// the environment's logger.
    /// </summary>
    public void LogError(object context, string messageFormat, params object[] args)
    {
      if (Logger != null)
      {
        Logger.LogError(context, messageFormat, args);
      }
    }

    public void LogError(object context, Exception exception, string messageFormat, params object[] args)
    {
      if (Logger != null)
      {
        Logger.LogError(context, exception, messageFormat, args);
      }
    }

    /// <summary>
    /// The info and verbose levels have only plain and formatted overloads, with no exception
    /// parameter.
    /// </summary>
    public void LogInfo(object context, string message)
    {
      if (Logger != null)
      {
        Logger.LogInfo(context, message);
      }
    }

    public void LogInfo(object context, string messageFormat, params object[] args)
    {
      if (Logger != null)
      {
        Logger.LogInfo(context, messageFormat, args);
      }
    }

    public void LogVerbose(object context, string message)
    {
      if (Logger != null)
      {
        Logger.LogVerbose(context, message);
      }
    }

    public void LogVerbose(object context, string messageFormat, params object[] args)
    {
      if (Logger != null)
      {
        Logger.LogVerbose(context, messageFormat, args);
      }
    }

    public void LogWarning(object context, string message)
    {
      if (Logger != null)
      {
        Logger.LogWarning(context, message);
      }
    }

    /// <summary>
    /// The warning overloads mirror the error overloads: with or without an exception, plain or
    /// formatted.
    /// </summary>
    public void LogWarning(object context, Exception exception, string message)
    {
      if (Logger != null)
      {
        Logger.LogWarning(context, exception, message);
      }
    }

    public void LogWarning(object context, string messageFormat, params object[] args)
    {
      if (Logger != null)
      {
        Logger.LogWarning(context, messageFormat, args);
      }
    }

    public void LogWarning(object context, Exception exception, string messageFormat, params object[] args)
    {
      if (Logger != null)
      {
        Logger.LogWarning(context, exception, messageFormat, args);
      }
    }
  }
}
