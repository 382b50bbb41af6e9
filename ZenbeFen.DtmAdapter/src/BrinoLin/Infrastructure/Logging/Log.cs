namespace ZenbeFen.DtmAdapter.BrinoLin.Infrastructure.Logging
{
   using System;
   using System.Diagnostics;
   using Fdt.Dtm.CommonComponent.Contract;

   /// <summary>
   /// Central utility class for logging. It encapsulates instantiations of
   /// <code>IDtmLogger</code> and provides delegation methods for the logging methods of the logger
   /// for different levels of logging.
   /// <para>
   /// It provides an additional conditional method <code>IsEnabledFor</code>.
   /// The logging levels introduced with current release of CommonComponents have been mapped to the
   /// known log4net log level names.
   /// </para>
   /// </summary>
   internal sealed class Log
   {

      /// <summary>
      /// Verbose log. Delegates to <code>Log</code>, considering the verbose method has been
      /// introduced with FDT 1.2
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Verbose(object o, string message)
      {
         // The cast chain means only a DtmAdapterServiceComponent yields a logger; any other
         // owner, or null, gives a null logger and the message is silently dropped by the level
         // test.
         Verbose(((ZenbeFen.FdiDtm.Core.DtmService)(o as DtmAdapterServiceComponent))?.Logger, o, message);
      }

      /// <summary>
      /// Verbose log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Verbose(IDtmLogger logger, object o, string message)
      {
         // The level test doubles as the null guard, so a null logger never reaches LogVerbose.
         if (IsEnabledFor.Verbose(logger)) {
            logger.LogVerbose(o, message);
         }
      }

      /// <summary>
      /// Verbose log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Verbose(IDtmLogger logger, object o, string message, Exception exception)
      {
         if (IsEnabledFor.Verbose(logger)) {
            // The exception text is appended with no separator, and exception must not be null
            // once verbose logging is enabled.
            logger.LogVerbose(o, message + exception.ToString());
         }
      }

      /// <summary>
      /// Delegates to <see cref="Verbose(object, string)"/>
      /// </summary>
      public static void Trace(object o, string message)
      {
         // Trace has no level of its own and shares the verbose level with Debug.
         Verbose(((ZenbeFen.FdiDtm.Core.DtmService)(o as DtmAdapterServiceComponent))?.Logger, o, message);
      }

      /// <summary>
      /// Delegates to <see cref="Verbose(IDtmLogger, object, string)"/>
      /// </summary>
      public static void Trace(IDtmLogger logger, object o, string message)
      {
         Verbose(logger, o, message);
      }

      /// <summary>
      /// Delegates to <see cref="Verbose(IDtmLogger, object, string, Exception)"/>
      /// </summary>
      public static void Trace(IDtmLogger logger, object o, string message, Exception exception)
      {
         Verbose(logger, o, message, exception);
      }


      /// <summary>
      /// Debug a log. Delegates to <see cref="Verbose(object, string)"/> what has been introduced with FDT 1.2
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Debug(object o, string message)
      {
         // Debug maps to the verbose level as well, so Trace, Debug and Verbose are enabled or
         // disabled together.
         Verbose(((ZenbeFen.FdiDtm.Core.DtmService)(o as DtmAdapterServiceComponent))?.Logger, o, message);
      }

      /// <summary>
      /// Debug a log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Debug(IDtmLogger logger, object o, string message)
      {
         Verbose(logger, o, message);
      }

      /// <summary>
      /// Debug a log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Debug(IDtmLogger logger, object o, string message, Exception exception)
      {
         Verbose(logger, o, message, exception);
      }


      /// <summary>
      /// Info a log. Delegates to Log
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Info(object o, string message)
      {
         // The logger is found the same way as for Verbose; an owner that is not a
         // DtmAdapterServiceComponent logs nothing.
         Info(((ZenbeFen.FdiDtm.Core.DtmService)(o as DtmAdapterServiceComponent))?.Logger, o, message);
      }

      /// <summary>
      /// Info a log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Info(IDtmLogger logger, object o, string message)
      {
         if (IsEnabledFor.Info(logger)) {
            logger.LogInfo(o, message);
         }
      }

      /// <summary>
      /// Info a log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Info(IDtmLogger logger, object o, object message)
      {
         if (IsEnabledFor.Info(logger))
         {
            // message must not be null when info logging is enabled, because ToString is called on
            // it directly.
            logger.LogInfo(o, message.ToString());
         }
      }

      /// <summary>
      /// Info a log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Info(IDtmLogger logger, object o, string message, Exception exception)
      {
         if (IsEnabledFor.Info(logger)) {
            // The exception text follows the message directly; a null exception throws only when
            // info logging is enabled.
            logger.LogInfo(o, message + exception.ToString());
         }
      }

      /// <summary>
      /// Notice a log. Delegates to Log
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Notice(object o, string message)
      {
         // Notice has no separate level and is written as info.
         Info(((ZenbeFen.FdiDtm.Core.DtmService)(o as DtmAdapterServiceComponent))?.Logger, o, message);
      }

      /// <summary>
      /// Notice a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Notice(IDtmLogger logger, object o, string message)
      {
         Info(logger, o, message);
      }

      /// <summary>
      /// Notice a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Notice(IDtmLogger logger, object o, string message, Exception exception)
      {
         Info(logger, o, message, exception);
      }

      /// <summary>
      /// Warn a log. Delegates to Log
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Warn(object o, string message)
      {
         Warn(((ZenbeFen.FdiDtm.Core.DtmService)(o as DtmAdapterServiceComponent))?.Logger, o, message);
      }

      /// <summary>
      /// Warn a log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Warn(IDtmLogger logger, object o, string message)
      {
         if (IsEnabledFor.Warn(logger)) {
            logger.LogWarning(o, message);
         }
      }

      /// <summary>
      /// Warn a log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Warn(IDtmLogger logger, object o, string message, Exception exception)
      {
         if (IsEnabledFor.Warn(logger)) {
            logger.LogWarning(o, message + exception.ToString());
         }
      }

      /// <summary>
      /// Error a log. Delegates to Log
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Error(object o, string message)
      {
         // Severe, Critical, Alert, Fatal and Emergency all end here, so all of them share the
         // error level.
         Error(((ZenbeFen.FdiDtm.Core.DtmService)(o as DtmAdapterServiceComponent))?.Logger, o, message);
      }

      /// <summary>
      /// Error a log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Error(IDtmLogger logger, object o, string message)
      {
         if (IsEnabledFor.Error(logger)) {
            logger.LogError(o, message);
         }
      }

      /// <summary>
      /// Error a log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Error(IDtmLogger logger, object o, string message, Exception exception)
      {
         if (IsEnabledFor.Error(logger)) {
            logger.LogError(o, message + exception.ToString());
         }
      }

      /// <summary>
      /// Error a log. There is no logger, therefore the instance to owner object is only considered.
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Error(object o, string message, Exception exception)
      {
         // This overload does not check the level itself; the two-argument Error does the lookup
         // and the level test.
         Error(o, message + exception.ToString());
      }

      /// <summary>
      /// Severe a log. Delegates to Log
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Severe(object o, string message)
      {
         Error(o, message);
      }

      /// <summary>
      /// Severe a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Severe(IDtmLogger logger, object o, string message)
      {
         Error(logger, o, message);
      }

      /// <summary>
      /// Severe a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Severe(IDtmLogger logger, object o, string message, Exception exception)
      {
         Error(logger, o, message, exception);
      }

      /// <summary>
      /// Critical a log. Delegates to Log
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Critical(object o, string message)
      {
         Error(o, message);
      }

      /// <summary>
      /// Critical a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Critical(IDtmLogger logger, object o, string message)
      {
         Error(logger, o, message);
      }

      /// <summary>
      /// Critical a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Critical(IDtmLogger logger, object o, string message, Exception exception)
      {
         Error(logger, o, message, exception);
      }

      /// <summary>
      /// Alert a log. Delegates to Log
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Alert(object o, string message)
      {
         // Alert and Fatal without an exception attach the current call stack; the overloads that
         // take an exception attach the exception text instead.
         Error(o, message + Environment.NewLine + Environment.NewLine + "Stacktrace added due to Loglevel" + Environment.NewLine +
            new StackTrace()?.ToString());
      }

      /// <summary>
      /// Alert a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Alert(IDtmLogger logger, object o, string message)
      {
         Error(logger, o, message + Environment.NewLine + Environment.NewLine + "Stacktrace added due to Loglevel" + Environment.NewLine +
            new StackTrace()?.ToString());
      }

      /// <summary>
      /// Alert a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Alert(IDtmLogger logger, object o, string message, Exception exception)
      {
         Error(logger, o, message, exception);
      }

      /// <summary>
      /// Fatal a log. Delegates to Log
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Fatal(object o, string message)
      {
         // The stack is captured in this method, so its top frames belong to the logging helpers
         // and not to the caller.
         Error(o, message + Environment.NewLine + Environment.NewLine + "Stacktrace added due to Loglevel" + Environment.NewLine +
            new StackTrace()?.ToString());
      }

      /// <summary>
      /// Fatal a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Fatal(IDtmLogger logger, object o, string message)
      {
         Error(logger, o, message + Environment.NewLine + Environment.NewLine + "Stacktrace added due to Loglevel" + Environment.NewLine +
            new StackTrace()?.ToString());
      }

      /// <summary>
      /// Fatal a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Fatal(IDtmLogger logger, object o, string message, Exception exception)
      {
         Error(logger, o, message, exception);
      }

      /// <summary>
      /// Emergency a log. Delegates to Log
      /// </summary>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Emergency(object o, string message)
      {
         Error(o, message);
      }

      /// <summary>
      /// Emergency a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      public static void Emergency(IDtmLogger logger, object o, string message)
      {
         Error(logger, o, message);
      }

      /// <summary>
      /// Emergency a log. Delegates to Log
      /// </summary>
      /// <param name="logger">logger to be used</param>
      /// <param name="o">object associated with the log message</param>
      /// <param name="message">log message</param>
      /// <param name="exception">exception that factored in to the message</param>
      public static void Emergency(IDtmLogger logger, object o, string message, Exception exception)
      {
         Error(logger, o, message, exception);
      }

      /// <summary>
      /// Secondary class that provides logging level logical test methods
      /// </summary>
      public sealed class IsEnabledFor
      {
         /// <summary>
         /// Level test
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Verbose(IDtmLogger logger)
         {
            // A missing logger counts as disabled, which lets every logging method accept a null
            // logger.
            if (logger == null) return false;
            return logger.IsLogVerboseEnabled;
         }

         /// <summary>
         /// Delegates to <see cref="Verbose(IDtmLogger)"/>
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Trace(IDtmLogger logger)
         {
            // Trace and Debug both reuse the verbose switch.
            return Verbose(logger);
         }

         /// <summary>
         /// Delegates to <see cref="Verbose(IDtmLogger)"/>
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Debug(IDtmLogger logger)
         {
            return Verbose(logger);
         }

         /// <summary>
         /// Level test
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Info(IDtmLogger logger)
         {
            if (logger == null) return false;
            return logger.IsLogInfoEnabled;
         }

         /// <summary>
         /// Delegates to <see cref="Info(IDtmLogger)"/>
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Notice(IDtmLogger logger)
         {
            return Info(logger);
         }

         /// <summary>
         /// Level test
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Warn(IDtmLogger logger)
         {
            if (logger == null) return false;
            return logger.IsLogWarningEnabled;
         }

         /// <summary>
         /// Level test
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Error(IDtmLogger logger)
         {
            if (logger == null) return false;
            return logger.IsLogErrorEnabled;
         }

         /// <summary>
         /// Delegates to <see cref="Error(IDtmLogger)"/>
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Severe(IDtmLogger logger)
         {
            // Every level above warning reuses the error switch.
            return Error(logger);
         }

         /// <summary>
         /// Delegates to <see cref="Error(IDtmLogger)"/>
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Critical(IDtmLogger logger)
         {
            return Error(logger);
         }

         /// <summary>
         /// Delegates to <see cref="Error(IDtmLogger)"/>
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Alert(IDtmLogger logger)
         {
            return Error(logger);
         }

         /// <summary>
         /// Delegates to <see cref="Error(IDtmLogger)"/>
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Fatal(IDtmLogger logger)
         {
            return Error(logger);
         }

         /// <summary>
         /// Delegates to <see cref="Error(IDtmLogger)"/>
         /// </summary>
         /// <param name="logger">logger to be tested for</param>
         /// <returns>true if the given level is enabled false if not</returns>
         public static bool Emergency(IDtmLogger logger)
         {
            return Error(logger);
         }
      }

      /// <summary>
      /// Function call log helper class
      /// </summary>
      public sealed class Function
      {
         /// <summary>
         /// Incoming component function call log class
         /// </summary>
         public sealed class Incomming
         {
            /// <summary>
            /// Call enter handler
            /// </summary>
            /// <param name="obj">owner of the event</param>
            /// <param name="callName">name of the function enter event</param>
            public static void Enter(object obj, string callName)
            {
               // Entry and exit lines are written at info level, so they disappear when info
               // logging is off.
               Log.Info(obj, "--> [In] " + callName);
            }

            /// <summary>
            /// Call enter handler
            /// </summary>
            /// <param name="logger">logger to be used</param>
            /// <param name="obj">owner of the event</param>
            /// <param name="callName">name of the function enter event</param>
            public static void Enter(IDtmLogger logger, object obj, string callName)
            {
               Log.Info(logger, obj, "--> [In] " + callName);
            }

            /// <summary>
            /// Call exit handler
            /// </summary>
            /// <param name="obj">owner of the event</param>
            /// <param name="callName">name of the function exit event</param>
            /// <param name="res">result</param>
            public static void Exit(object obj, string callName, object res)
            {
               // When the result is null, the Result suffix is left out instead of printing an
               // empty value.
               Log.Info(obj, res == null ? "<-- [In] " + callName : string.Format("<-- [In] {0}          Result: {1}", callName,
                  res));
            }

            /// <summary>
            /// Call exit handler
            /// </summary>
            /// <param name="logger">logger to be used</param>
            /// <param name="obj">owner of the event</param>
            /// <param name="callName">name of the function exit event</param>
            /// <param name="res">result</param>
            public static void Exit(IDtmLogger logger, object obj, string callName, object res)
            {
               Log.Info(logger, obj, res == null ? "<-- [In] " + callName : string.Format("<-- [In] {0}          Result: {1}", callName,
                  res));
            }
         }

         /// <summary>
         /// Outgoing function call log class
         /// </summary>
         public sealed class Outgoing
         {
            /// <summary>
            /// Call enter handler
            /// </summary>
            /// <param name="obj">owner of the event</param>
            /// <param name="callName">name of the function enter event</param>
            public static void Enter(object obj, string callName)
            {
               Log.Info(obj, "--> [Out] " + callName);
            }

            /// <summary>
            /// Call enter handler
            /// </summary>
            /// <param name="logger">logger to be used</param>
            /// <param name="obj">owner of the event</param>
            /// <param name="callName">name of the function enter event</param>
            public static void Enter(IDtmLogger logger, object obj, string callName)
            {
               Log.Info(logger, obj, "--> [Out] " + callName);
            }

            /// <summary>
            /// Call exit handler
            /// </summary>
            /// <param name="obj">owner of the event</param>
            /// <param name="callName">name of the function exit event</param>
            /// <param name="res">result</param>
            public static void Exit(object obj, string callName, object res)
            {
               Log.Info(obj, res == null ? "<-- [Out] " + callName : string.Format("<-- [Out] {0}          Result: {1}", callName,
                  res));
            }

            /// <summary>
            /// Call exit handler
            /// </summary>
            /// <param name="logger">logger to be used</param>
            /// <param name="obj">owner of the event</param>
            /// <param name="callName">name of the function exit event</param>
            /// <param name="res">result</param>
            public static void Exit(IDtmLogger logger, object obj, string callName, object res)
            {
               Log.Info(logger, obj, res == null ? "<-- [Out] " + callName : string.Format("<-- [Out] {0}          Result: {1}", callName,
                  res));
            }
         }
      }

   }
}
