using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.MelnoliaClient
{
    /// <summary>
    /// Where the provider's configuration and log live: the branding names the configuration
    /// folder the log settings (LogLevel, LogPath, LogNamespace) are read from.
    /// </summary>
    internal static class MelnoliaLogProperties
    {
        /// <summary>
        /// The branded configuration folder of the provider.
        /// </summary>
        internal const string ConfigurationBranding = "Melnolia";

        /// <summary>
        /// The driver log's file name; a relative name goes under the configured LogPath.
        /// </summary>
        private const string LogFileName = "MelnoliaDotNet.log";

        /// <summary>
        /// Opens the driver log. Its level comes from the configuration, and is None when nothing
        /// is configured.
        /// </summary>
        internal static ILogger OpenLog()
        {
            return new DSILogger(LogFileName);
        }
    }
}
