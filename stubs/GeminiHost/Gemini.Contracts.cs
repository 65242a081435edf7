// Stands in for the Gemini host's API: Solvalix.Gemini.Contracts.Business and .Caching (the host's data access and cache).
namespace Solvalix.Gemini.Contracts.Business
{
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Infrastructure;

    /// <summary>
    /// The host's repositories.
    /// </summary>
    public partial interface IGeminiContext
    {
        IssueStore Issues { get; }

        MemoryStore<Project> Projects { get; }
    }
}

namespace Solvalix.Gemini.Contracts.Caching
{
    /// <summary>
    /// The host's cache; the apps only pass it on to the managers.
    /// </summary>
    public partial interface ICacheContainer
    {
    }
}
