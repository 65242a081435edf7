// Stands in for the Gemini host's API: the host's own in-memory repositories and cache behind IGeminiContext/ICacheContainer.
namespace Solvalix.Gemini.Infrastructure
{
    using System.Collections.Generic;
    using System.Linq;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Contracts.Caching;

    /// <summary>
    /// The host's repositories, kept in memory.
    /// </summary>
    public partial class GeminiContext : IGeminiContext
    {
        public IssueStore Issues { get; } = new IssueStore();

        public ProjectStore Projects { get; } = new ProjectStore();
    }

    /// <summary>
    /// The issues, kept in memory in id order.
    /// </summary>
    public partial class IssueStore
    {
        private readonly SortedDictionary<int, Issue> m_Items = new SortedDictionary<int, Issue>();

        /// <summary>
        /// Stores the issue, giving it the next id when it has none.
        /// </summary>
        public Issue Create(Issue issue)
        {
            if (issue.Id == 0)
            {
                issue.Id = m_Items.Count == 0 ? 1 : m_Items.Keys.Max() + 1;
            }

            m_Items[issue.Id] = issue;

            return issue;
        }

        /// <summary>
        /// The issue of that id, or null.
        /// </summary>
        public Issue Get(int id)
        {
            Issue issue;

            return m_Items.TryGetValue(id, out issue) ? issue : null;
        }

        public List<Issue> GetAll()
        {
            return m_Items.Values.ToList();
        }
    }

    /// <summary>
    /// The projects, kept in memory.
    /// </summary>
    public partial class ProjectStore
    {
        private readonly Dictionary<int, Project> m_Items = new Dictionary<int, Project>();

        public Project Create(Project project)
        {
            m_Items[project.Id] = project;

            return project;
        }

        /// <summary>
        /// The project of that id, or null.
        /// </summary>
        public Project Get(int id)
        {
            Project project;

            return m_Items.TryGetValue(id, out project) ? project : null;
        }
    }

    /// <summary>
    /// The host's cache, kept in memory.
    /// </summary>
    public partial class CacheContainer : ICacheContainer
    {
    }
}
