using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Melnolia.Data.Internal.DotNetDSI
{
    /// <summary>
    /// Compares DriverPropertyKey values with the type's own == operator and GetHashCode, so
    /// dictionaries keyed by it follow the key's value equality.
    /// </summary>
    [ComVisible(false)]
    public class DriverPropertyKeyComparator : System.Collections.Generic.IEqualityComparer<DriverPropertyKey>
    {
        private static readonly DriverPropertyKeyComparator s_DefaultInstance = new DriverPropertyKeyComparator();

        public static DriverPropertyKeyComparator Default { get { return s_DefaultInstance; } }

        public bool Equals(DriverPropertyKey x, DriverPropertyKey y) { return x == y; }

        public int GetHashCode(DriverPropertyKey obj) { return obj.GetHashCode(); }
    }

    /// <summary>
    /// Writes log lines to one file. The level, namespace filter and directory come from driver
    /// registry values read once in the constructor.
    /// </summary>
    [ComVisible(false)]
    public class DSILogger : ILogger, IDisposable
    {
        private const Int32 MAX_LOG_RETRIES = 100;
        private const String REGISTRY_PATH_VALUE = "LogPath";
        private const String REGISTRY_LEVEL_VALUE = "LogLevel";
        private const String REGISTRY_NAMESPACE_VALUE = "LogNamespace";

        private readonly String m_FileName;
        private LogLevel m_LogLevel;

        public DSILogger(String fileName)
        {
            Utilities.NullCheck("fileName", fileName);

            // The level is read before the path is resolved, so a failure while resolving the path
            // below can still override it with None.
            SetLoggingLevel();

            try
            {
                // A missing or non-string namespace value leaves an empty namespace, which passes
                // every package name in IsInNamespace.
                String ns = Utilities.GetDriverRegistryValue(REGISTRY_NAMESPACE_VALUE) as String;

                if (null == ns)
                {
                    LogNamespace = "";
                }
                else
                {
                    LogNamespace = ns;
                }
            }
            catch
            {
                LogNamespace = "";
            }

            try
            {
                // A rooted name is used as given. A relative name goes under the registry LogPath,
                // or stays relative to the working directory when no LogPath is set.
                if (Path.IsPathRooted(fileName))
                {
                    m_FileName = fileName;
                }
                else
                {
                    String logPath = GetLoggingPath();

                    if (!String.IsNullOrEmpty(logPath))
                    {
                        Directory.CreateDirectory(logPath);
                    }

                    m_FileName = Path.Combine(logPath, fileName);
                }
            }
            catch
            {
                // Any failure while building the file path turns logging off instead of failing
                // construction.
                Level = LogLevel.None;
            }
        }

        #region IDSILogger Members

        public bool IsEnabled
        {
            get { return LogLevel.None != Level; }
        }

        public LogLevel Level
        {
            get { return m_LogLevel; }
            set
            {
                // The handler is raised only on a real change, so setting the same level twice
                // does not notify it again.
                if (m_LogLevel != value)
                {
                    m_LogLevel = value;

                    if (null != LogLevelChangedHandler)
                    {
                        LogLevelChangedHandler(value);
                    }
                }
            }
        }

        public LogLevelChangedHandler LogLevelChangedHandler { private get; set; }

        /// <summary>
        /// The logging namespace
        /// </summary>
        public String LogNamespace { get; set; }

        #endregion IDSILogger Members

        /// <summary>
        /// Dispose of this object, releasing any unmanaged resources it holds.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Logs a message to the output at the Debug logging level.
        /// </summary>
        /// <param name="packageName">The Java package/.NET namespace of the logging location.</param>
        /// <param name="className">The class name of the logging location.</param>
        /// <param name="methodName">The method name of the logging location.</param>
        /// <param name="message">The message to be logged.</param>
        public void LogDebug(String packageName, String className, String methodName, String message)
        {
            if (IsInLevel(LogLevel.Debug) && IsInNamespace(packageName))
            {
                WriteLogLine(LogLevel.Debug, packageName, className, methodName, message);
            }
        }

        /// <summary>
        /// Logs a message to the output at the Error logging level.
        /// </summary>
        /// <param name="packageName">The Java package/.NET namespace of the logging location.</param>
        /// <param name="className">The class name of the logging location.</param>
        /// <param name="methodName">The method name of the logging location.</param>
        /// <param name="message">The message to be logged.</param>
        public void LogError(String packageName, String className, String methodName, String message)
        {
            if (IsInLevel(LogLevel.Error) && IsInNamespace(packageName))
            {
                WriteLogLine(LogLevel.Error, packageName, className, methodName, message);
            }
        }

        /// <summary>
        /// Logs a message to the output at the Fatal logging level.
        /// </summary>
        /// <param name="packageName">The Java package/.NET namespace of the logging location.</param>
        /// <param name="className">The class name of the logging location.</param>
        /// <param name="methodName">The method name of the logging location.</param>
        /// <param name="message">The message to be logged.</param>
        public void LogFatal(String packageName, String className, String methodName, String message)
        {
            if (IsInLevel(LogLevel.Fatal) && IsInNamespace(packageName))
            {
                WriteLogLine(LogLevel.Fatal, packageName, className, methodName, message);
            }
        }

        /// <summary>
        /// Logs a message to the output at the Debug logging level.
        /// No message is logged only the function entry.
        /// </summary>
        /// <param name="packageName">The Java package/.NET namespace of the logging location.</param>
        /// <param name="className">The class name of the logging location.</param>
        /// <param name="methodName">The method name of the logging location.</param>
        public void LogFunctionEntrance(String packageName, String className, String methodName)
        {
            if (IsInLevel(LogLevel.Debug) && IsInNamespace(packageName))
            {
                WriteLogLine(LogLevel.Debug, packageName, className, methodName, "");
            }
        }

        /// <summary>
        /// Logs a message to the output at the specified level.
        /// No message is logged only the function entry.
        /// </summary>
        /// <param name="packageName">The Java package/.NET namespace of the logging location.</param>
        /// <param name="className">The class name of the logging location.</param>
        /// <param name="methodName">The method name of the logging location.</param>
        /// <param name="level">The level to use for logging</param>
        public void LogFunctionEntrance(String packageName, String className, String methodName, LogLevel level)
        {
            if (IsInLevel(level) && IsInNamespace(packageName))
            {
                WriteLogLine(level, packageName, className, methodName, "");
            }
        }

        /// <summary>
        /// Logs a message to the output at the Info logging level.
        /// </summary>
        /// <param name="packageName">The Java package/.NET namespace of the logging location.</param>
        /// <param name="className">The class name of the logging location.</param>
        /// <param name="methodName">The method name of the logging location.</param>
        /// <param name="message">The message to be logged.</param>
        public void LogInfo(String packageName, String className, String methodName, String message)
        {
            if (IsInLevel(LogLevel.Info) && IsInNamespace(packageName))
            {
                WriteLogLine(LogLevel.Info, packageName, className, methodName, message);
            }
        }

        /// <summary>
        /// Logs a message to the output at the Trace logging level.
        /// </summary>
        /// <param name="packageName">The Java package/.NET namespace of the logging location.</param>
        /// <param name="className">The class name of the logging location.</param>
        /// <param name="methodName">The method name of the logging location.</param>
        /// <param name="message">The message to be logged.</param>
        public void LogTrace(String packageName, String className, String methodName, String message)
        {
            if (IsInLevel(LogLevel.Trace) && IsInNamespace(packageName))
            {
                WriteLogLine(LogLevel.Trace, packageName, className, methodName, message);
            }
        }

        /// <summary>
        /// Logs a message to the output at the Warning logging level.
        /// </summary>
        /// <param name="packageName">The Java package/.NET namespace of the logging location.</param>
        /// <param name="className">The class name of the logging location.</param>
        /// <param name="methodName">The method name of the logging location.</param>
        /// <param name="message">The message to be logged.</param>
        public void LogWarning(String packageName, String className, String methodName, String message)
        {
            if (IsInLevel(LogLevel.Warning) && IsInNamespace(packageName))
            {
                WriteLogLine(LogLevel.Warning, packageName, className, methodName, message);
            }
        }

        /// <summary>
        /// Returns the directory with a trailing separator, or "" when the value is absent or
        /// cannot be read.
        /// </summary>
        private static String GetLoggingPath()
        {
            try
            {
                String logDirPath = Utilities.GetDriverRegistryValue(REGISTRY_PATH_VALUE) as String;

                if (null == logDirPath)
                {
                    return "";
                }

                if (!String.IsNullOrEmpty(logDirPath))
                {
                    if (!logDirPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    {
                        logDirPath = logDirPath + Path.DirectorySeparatorChar;
                    }
                }

                return logDirPath;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Lower numeric levels are more severe. A message passes when its level is at or below the
        /// configured one, so Level = Warning lets Fatal, Error and Warning through. None is never
        /// written, even when Level is None.
        /// </summary>
        private Boolean IsInLevel(LogLevel level)
        {
            return (Int32)level <= (Int32)Level && LogLevel.None != level;
        }

        /// <summary>
        /// Case-insensitive prefix match. With LogNamespace "Melnolia.Data", the package
        /// "melnolia.data.internal" is logged.
        /// </summary>
        private Boolean IsInNamespace(String ns)
        {
            return ns.IndexOf(LogNamespace, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Accepts either a number or a level name. A missing value turns logging off.
        /// </summary>
        private void SetLoggingLevel()
        {
            try
            {
                Object val = Utilities.GetDriverRegistryValue(REGISTRY_LEVEL_VALUE);

                if (null == val)
                {
                    Level = LogLevel.None;
                    return;
                }

                String level = val.ToString();

                try
                {
                    Int32 numLevel = Int32.Parse(level);

                    // Numbers are clamped: below 0 gives None and above 6 gives Trace, so "9"
                    // becomes Trace. Values 0 to 6 are cast straight to LogLevel.
                    if (0 > numLevel)
                    {
                        Level = LogLevel.None;
                    }
                    else if (6 < numLevel)
                    {
                        Level = LogLevel.Trace;
                    }
                    else
                    {
                        Level = (LogLevel)numLevel;
                    }
                }
                catch
                {
                    Level = LogLevel.None;
                    // Names are matched case-insensitively, and any unknown name leaves logging
                    // off.
                    level = level.ToLower();

                    switch (level)
                    {
                        case "fatal":
                            Level = LogLevel.Fatal;
                            break;

                        case "error":
                            Level = LogLevel.Error;
                            break;

                        case "warning":
                            Level = LogLevel.Warning;
                            break;

                        case "info":
                            Level = LogLevel.Info;
                            break;

                        case "debug":
                            Level = LogLevel.Debug;
                            break;

                        case "trace":
                            Level = LogLevel.Trace;
                            break;

                        default:
                            Level = LogLevel.None;
                            break;
                    }
                }
            }
            catch
            {
                // If the registry value cannot be read at all, the level falls back to Trace, the
                // most verbose setting.
                Level = LogLevel.Trace;
            }
        }

        private void WriteLogLine(LogLevel level, String packageName, String className, String methodName, String message)
        {
            DateTime now = DateTime.Now;
            String timeStamp = now.ToString("MMM dd HH:mm:ss.fff");
            String messageStr;

            // The level name is upper-cased and padded to 8 characters, and the thread id follows
            // with no separator. Example: "Mar 05 14:02:11.123 DEBUG   7 Ns.Cls.Method: text".
            timeStamp += string.Format(" {0,-8}", level.ToString().ToUpper());

            if (String.IsNullOrEmpty(message))
            {
                messageStr = timeStamp + String.Format("{0} {1}.{2}.{3}", Thread.CurrentThread.ManagedThreadId, packageName, className, methodName);
            }
            else
            {
                messageStr = timeStamp + String.Format("{0} {1}.{2}.{3}: {4}", Thread.CurrentThread.ManagedThreadId, packageName, className, methodName, message);
            }

            messageStr += Environment.NewLine;

            // The file is reopened in append mode for every line. An IOException, such as the file
            // being held by another writer, is retried every 10 ms for up to 100 attempts (about
            // one second) before it is rethrown.
            for (int i = 0; ; )
            {
                try
                {
                    using (StreamWriter sw = new StreamWriter(m_FileName, true))
                    {
                        sw.Write(messageStr);
                        break;
                    }
                }
                catch (IOException)
                {
                    i++;
                    if (MAX_LOG_RETRIES <= i)
                    {
                        throw;
                    }
                    Thread.Sleep(10);
                }
            }
        }
    }
}
