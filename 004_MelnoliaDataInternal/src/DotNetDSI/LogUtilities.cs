using System;
using System.Collections.Generic;
using System.Text;
// System.Diagnostics is referenced to use the StackTrace class and MethodBase
using System.Diagnostics;
// System.Reflection is used to get information about a particular method
using System.Reflection;

namespace Melnolia.Data.Internal.DotNetDSI
{
  /// <summary>
  /// Utilities used for logging with logs maintained by DSI.
  /// </summary>
  /// <exclude />
  [System.Runtime.InteropServices.ComVisible(false)]
  public static class LogUtilities
  {
    #region "Public API"

    /// <summary>
    /// Logs debug messages
    /// </summary>
    /// <param name="log"></param>
    /// <param name="message"></param>
    public static void LogDebug(ILogger log, String message)
    {
      Utilities.NullCheck("log", log);

      // The level is checked before the stack trace is built, so suppressed messages cost almost
      // nothing.
      if(!ShouldLogLevel(log, LogLevel.Debug))
      {
        return;
      }

      // Find out where this method is being called from.
      StackTrace trace = new StackTrace();
      // Frame 1 skips over this current method; frame 0 would return the current method.
      MethodBase method = trace.GetFrame(1).GetMethod();
      if (!ShouldLogNamespace(log, method.DeclaringType.Namespace))
      {
        return;
      }

      string name = method.Name;
      // For constructors the type name is used, because the reflected method name would be .ctor.
      if (method.IsConstructor)
      {
        name = method.DeclaringType.Name;
      }

      log.LogDebug(method.DeclaringType.Namespace, method.DeclaringType.Name, name, message);
    }

    /// <summary>
    /// Logs exceptions
    /// </summary>
    /// <param name="log"></param>
    /// <param name="e"></param>
    public static void LogError(ILogger log, Exception e)
    {
      Utilities.NullCheck("log", log);

      if(!ShouldLogLevel(log, LogLevel.Error))
      {
        return;
      }

      // e is checked only after the level filter, so a null exception passes silently when error
      // logging is off.
      Utilities.NullCheck("e", e);

      // Find out where this method is being called from.
      StackTrace trace = new StackTrace();
      // Frame 1 skips over this current method; frame 0 would return the current method.
      MethodBase method = trace.GetFrame(1).GetMethod();
      if (!ShouldLogNamespace(log, method.DeclaringType.Namespace))
      {
        return;
      }

      string name = method.Name;
      if (method.IsConstructor)
      {
        name = method.DeclaringType.Name;
      }

      log.LogError(method.DeclaringType.Namespace, method.DeclaringType.Name, name,
          e.Message + Environment.NewLine + e.StackTrace);
    }

    /// <summary>
    /// Logs error messages
    /// </summary>
    /// <param name="log"></param>
    /// <param name="message"></param>
    public static void LogError(ILogger log, String message)
    {
      Utilities.NullCheck("log", log);

      if(!ShouldLogLevel(log, LogLevel.Error))
      {
        return;
      }

      // Find out where this method is being called from.
      StackTrace trace = new StackTrace();
      // Frame 1 skips over this current method; frame 0 would return the current method.
      MethodBase method = trace.GetFrame(1).GetMethod();
      if (!ShouldLogNamespace(log, method.DeclaringType.Namespace))
      {
        return;
      }

      string name = method.Name;
      if (method.IsConstructor)
      {
        name = method.DeclaringType.Name;
      }

      log.LogError(method.DeclaringType.Namespace, method.DeclaringType.Name, name, message);
    }

    /// <summary>
    /// Logs fatal error messages. Per the JDBC documentation, fatal errors
    /// are errors that occur "that imply dire circumstances (i.e. an unusable
    /// driver)."
    /// </summary>
    /// <param name="log"></param>
    /// <param name="message"></param>
    public static void LogFatal(ILogger log, String message)
    {
      Utilities.NullCheck("log", log);

      if(!ShouldLogLevel(log, LogLevel.Fatal))
      {
        return;
      }

      // Find out where this method is being called from.
      StackTrace trace = new StackTrace();
      // Frame 1 skips over this current method; frame 0 would return the current method.
      MethodBase method = trace.GetFrame(1).GetMethod();
      if (!ShouldLogNamespace(log, method.DeclaringType.Namespace))
      {
        return;
      }

      string name = method.Name;
      if (method.IsConstructor)
      {
        name = method.DeclaringType.Name;
      }

      log.LogFatal(method.DeclaringType.Namespace, method.DeclaringType.Name, name, message);
    }

    /// <summary>
    /// Writes information messages in the form: "FunctionName()".
    /// "FunctionName" will be replaced with DeclaringType.Name if the method/function 
    /// is a constructor instead of the method or function's name.
    /// </summary>
    /// <param name="log"></param>
    public static void LogFunctionEntrance(ILogger log)
    {
      Utilities.NullCheck("log", log);

      if(!ShouldLogLevel(log, LogLevel.Trace))
      {
        return;
      }

      // Find out where this method is being called from.
      StackTrace trace = new StackTrace();
      // Frame 1 skips over this current method; frame 0 would return the current method.
      MethodBase method = trace.GetFrame(1).GetMethod();
      if (!ShouldLogNamespace(log, method.DeclaringType.Namespace))
      {
        return;
      }

      string name = method.Name;
      if (method.IsConstructor)
      {
        name = method.DeclaringType.Name;
      }
      log.LogFunctionEntrance(method.DeclaringType.Namespace, method.DeclaringType.Name, name + "()");
    }

    /// <summary>
    /// Logs method calls as well as which parameters they're called with. Logs messages 
    /// as: FunctionName(Parameter1, Parameter2, Parameter3, NullParameter)
    /// If a null value is passed in for parameters then "null" text will be printed instead
    /// and treat it like the string "null". An enumerable type such as a list will have its
    /// elements printed out in the form &lt;Element1, Element2, Element3, NullElement&gt;. If there
    /// are no elements the "&lt;&gt;" will still be printed out.
    /// </summary>
    /// <param name="log"></param>
    /// <param name="parameters"></param>
    public static void LogFunctionEntrance(ILogger log, params Object[] parameters)
    {
      Utilities.NullCheck("log", log);

      if(!ShouldLogLevel(log, LogLevel.Trace))
      {
        return;
      }

      // Find out where this method is being called from.
      StackTrace trace = new StackTrace();
      // Frame 1 skips over this current method; frame 0 would return the current method.
      MethodBase method = trace.GetFrame(1).GetMethod();
      if (!ShouldLogNamespace(log, method.DeclaringType.Namespace))
      {
        return;
      }

      // Parameters are written into the same text as the name, and the whole string goes to the
      // logger as the function name.
      StringBuilder sb;
      if (method.IsConstructor)
      {
        sb = new StringBuilder(method.DeclaringType.Name);
      }
      else
      {
        sb = new StringBuilder(method.Name);
      }

      sb.Append("(");
      // A null array prints as (null) and an empty array prints as ().
      if (parameters == null)
      {
        sb.Append("null");
      }
      else
      {
        Boolean first = true;
        foreach (Object o in parameters)
        {
          if (!first)
          {
            sb.Append(", ");
          }
          first = false;

          if (o is String)
          {
            // o is String already proves o is not null, so this branch always quotes the value.
            if (o == null)
            {
              sb.Append("null");
            }
            else
            {
              sb.Append("\"").Append(o).Append("\"");
            }
          }
          else if (o is System.Collections.IEnumerable)
          {
            sb.Append("<");

            first = true;
            foreach (Object i in (System.Collections.IEnumerable)o)
            {
              if (!first)
              {
                sb.Append(", ");
              }
              first = false;

              sb.Append(i ?? "null");
            }
            // Resets first to false after the inner loop, which reused it, so that the next outer
            // parameter still gets its comma.
            first = false;

            sb.Append(">");
          }
          else
          {
            sb.Append(o ?? "null");
          }
        }
      }
      sb.Append(")");

      log.LogFunctionEntrance(method.DeclaringType.Namespace, method.DeclaringType.Name, sb.ToString());
    }

    /// <summary>
    /// Writes info messages to the log
    /// </summary>
    /// <param name="log"></param>
    /// <param name="message"></param>
    public static void LogInfo(ILogger log, String message)
    {
      Utilities.NullCheck("log", log);

      if(!ShouldLogLevel(log, LogLevel.Info))
      {
        return;
      }

      // Find out where this method is being called from.
      StackTrace trace = new StackTrace();
      // Frame 1 skips over this current method; frame 0 would return the current method.
      MethodBase method = trace.GetFrame(1).GetMethod();
      if (!ShouldLogNamespace(log, method.DeclaringType.Namespace))
      {
        return;
      }

      string name = method.Name;
      if (method.IsConstructor)
      {
        name = method.DeclaringType.Name;
      }

      log.LogInfo(method.DeclaringType.Namespace, method.DeclaringType.Name, name, message);
    }

    /// <summary>
    /// Logs trace messages. 
    /// </summary>
    /// <param name="log"></param>
    /// <param name="message"></param>
    public static void LogTrace(ILogger log, String message)
    {
      Utilities.NullCheck("log", log);

      if (!ShouldLogLevel(log, LogLevel.Trace))
      {
        return;
      }

      // Find out where this method is being called from.
      StackTrace trace = new StackTrace();
      // Frame 1 skips over this current method; frame 0 would return the current method.
      MethodBase method = trace.GetFrame(1).GetMethod();
      if (!ShouldLogNamespace(log, method.DeclaringType.Namespace))
      {
        return;
      }

      string name = method.Name;
      if (method.IsConstructor)
      {
        name = method.DeclaringType.Name;
      }

      log.LogTrace(method.DeclaringType.Namespace, method.DeclaringType.Name, name, message);
    }

    public static void LogWarning(ILogger log, String message)
    {
      Utilities.NullCheck("log", log);

      if(!ShouldLogLevel(log, LogLevel.Warning))
      {
        return;
      }

      // Find out where this method is being called from.
      StackTrace trace = new StackTrace();
      // Frame 1 skips over this current method; frame 0 would return the current method.
      MethodBase method = trace.GetFrame(1).GetMethod();
      if (!ShouldLogNamespace(log, method.DeclaringType.Namespace))
      {
        return;
      }

      string name = method.Name;
      if(method.IsConstructor)
      {
        name = method.DeclaringType.Name;
      }

      log.LogWarning(method.DeclaringType.Namespace, method.DeclaringType.Name, name, message);
    }

    #endregion

    #region "Helper Methods"

    /// <summary>
    /// Determines whether or not a message should be logged based on the logger's level.
    /// </summary>
    /// <param name="logger">The logger</param>
    /// <param name="level">The log level of the message in question, not the log level of the logger.</param>
    /// <returns>true if the message should be logged, false otherwise.</returns>
    public static bool ShouldLogLevel(ILogger logger, LogLevel level)
    {
      // Lower LogLevel values are more severe; a message is written when its level is at or below
      // the logger's level and logging is enabled.
      return logger.IsEnabled && (int)level <= (int)logger.Level;
    }

    /// <summary>
    /// Determines whether or not a message should be logged based on the logger's configured namespace.
    /// </summary>
    /// <param name="logger">The logger</param>
    /// <param name="namespaceStr">The namespace of the message in question, not the namespace of the logger.</param>
    /// <returns>true if the message should be logged, false otherwise.</returns>
    public static bool ShouldLogNamespace(ILogger logger, string namespaceStr)
    {
      // Only log if the given namespace starts with the logger namespace (like XmlLogEntry).
      // This means:
      // If logger namespace == Melnolia, then we log everything because everything is Melnolia.*
      // If logger namespace == Melnolia.Data (using the .NET namespace as an example) we only log Melnolia.Data.*
      // The Melnolia.Data logger would NOT log things for Melnolia.SSO.*
      // An empty string for the logger namespace will log everything.
      return namespaceStr.IndexOf(logger.LogNamespace, StringComparison.OrdinalIgnoreCase) == 0;
    }

    #endregion 
  }
}
