/*
 * Defines a logger whose entry methods take package, class and method names, with one message
 * method for each LogLevel except None. A handler can be set to hear level changes.
 */
using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public delegate void LogLevelChangedHandler(LogLevel level);

	[ComVisible(false)]
	public interface ILogger : IDisposable
	{
		bool IsEnabled { get; }
		LogLevel Level { get; set; }
		/// <summary>
		/// Set-only, so the handler can be replaced but not read back.
		/// </summary>
		LogLevelChangedHandler LogLevelChangedHandler { set; }
		string LogNamespace { get; set; }
		void LogDebug(String packageName, String className, String methodName, String message);
		void LogError(String packageName, String className, String methodName, String message);
		void LogFatal(String packageName, String className, String methodName, String message);
		/// <summary>
		/// Unlike the message methods, these take no message text; the second overload also takes a
		/// LogLevel.
		/// </summary>
		void LogFunctionEntrance(String packageName, String className, String methodName);
		void LogFunctionEntrance(String packageName, String className, String methodName, LogLevel level);
		void LogInfo(String packageName, String className, String methodName, String message);
		void LogTrace(String packageName, String className, String methodName, String message);
		void LogWarning(String packageName, String className, String methodName, String message);
	}
}
