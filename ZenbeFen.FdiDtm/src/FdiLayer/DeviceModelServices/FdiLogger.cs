/*
 * Implements the device model services logging interface on top of the DTM environment logger. It
 * maps debug to verbose and both fatal and error to the error level. Each call does nothing when
 * the logger is absent or the message is empty.
 */
using System;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.FdiDtm.FdiLayer.DeviceModelServices
{
  using Fdi.DeviceModelServices.Managed;

  internal class FdiLogger : DtmServiceComponent, ILogging
  {
    public FdiLogger([Inject] IDtmEnvironment env) : base(env)
    {

    }

    /// <summary>
    /// Debug maps to the logger's verbose level, so enabling verbose logging enables debug output
    /// here.
    /// </summary>
    public bool IsDebugEnabled
    {
      // Reports false when no logger is available, so callers that check first skip building
      // messages.
      get { return Logger?.IsLogVerboseEnabled ?? false; }
    }

    public bool IsErrorEnabled
    {
      get { return Logger?.IsLogErrorEnabled ?? false; }
    }

    /// <summary>
    /// Fatal has no level of its own; it follows the error setting.
    /// </summary>
    public bool IsFatalEnabled
    {
      get { return Logger?.IsLogErrorEnabled ?? false; }
    }

    public bool IsInfoEnabled
    {
      get { return Logger?.IsLogInfoEnabled ?? false; }
    }

    public bool IsWarnEnabled
    {
      get { return Logger?.IsLogWarningEnabled ?? false; }
    }

    public void LogDebug( string logSource, string message )
    {
      // Null or empty messages are dropped before the logger is reached.
      if (!String.IsNullOrEmpty(message))
        Logger?.LogVerbose(logSource, message);
    }

    public void LogError( string logSource, string message )
    {
      if ( !String.IsNullOrEmpty( message ) )
        Logger?.LogError( logSource, message );
    }

    public void LogFatal( string logSource, string message )
    {
      // Fatal messages are written at error level and cannot be told apart from LogError output in
      // the log.
      if ( !String.IsNullOrEmpty( message ) )
        Logger?.LogError( logSource, message );
    }

    public void LogInfo( string logSource, string message )
    {
      if ( !String.IsNullOrEmpty( message ) )
        Logger?.LogInfo( logSource, message );
    }

    public void LogWarn( string logSource, string message )
    {
      if ( !String.IsNullOrEmpty( message ) )
        Logger?.LogWarning( logSource, message );
    }
  }
}
