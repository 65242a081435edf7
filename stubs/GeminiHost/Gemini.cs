// Stands in for the Gemini host's API: Solvalix.Gemini.GeminiApp (the host's application-wide state).
namespace Solvalix.Gemini
{
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Contracts.Caching;

    /// <summary>
    /// The running host: its cache, its repositories and the current request's user.
    /// </summary>
    public static partial class GeminiApp
    {
        private static ICacheContainer m_Cache;
        private static IGeminiContext m_GeminiContext;
        private static UserContext m_UserContext;

        /// <summary>
        /// Set by the host when it starts and for each request.
        /// </summary>
        public static void Start(ICacheContainer cache, IGeminiContext geminiContext, UserContext userContext)
        {
            m_Cache = cache;
            m_GeminiContext = geminiContext;
            m_UserContext = userContext;
        }

        public static ICacheContainer Cache()
        {
            return m_Cache;
        }

        public static IGeminiContext GeminiContext()
        {
            return m_GeminiContext;
        }

        public static UserContext UserContext()
        {
            return m_UserContext;
        }
    }
}
