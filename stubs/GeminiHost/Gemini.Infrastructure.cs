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
        public MemoryStore<Issue> Issues { get; } = new MemoryStore<Issue>();

        public MemoryStore<Project> Projects { get; } = new MemoryStore<Project>();
    }

    /// <summary>
    /// Records of one kind kept in memory by their Id property (0 gets the next id when created).
    /// </summary>
    public partial class MemoryStore<T> where T : class
    {
        private static readonly System.Reflection.PropertyInfo m_Id = typeof(T).GetProperty("Id");

        private readonly SortedDictionary<int, T> m_Items = new SortedDictionary<int, T>();

        public T Create(T item)
        {
            var id = (int)m_Id.GetValue(item);
            if (id == 0)
            {
                id = m_Items.Count == 0 ? 1 : m_Items.Keys.Max() + 1;
                m_Id.SetValue(item, id);
            }

            m_Items[id] = item;

            return item;
        }

        /// <summary>
        /// The record of that id, or null.
        /// </summary>
        public T Get(int id)
        {
            T item;

            return m_Items.TryGetValue(id, out item) ? item : null;
        }

        public List<T> GetAll()
        {
            return m_Items.Values.ToList();
        }

        public T Update(T item)
        {
            m_Items[(int)m_Id.GetValue(item)] = item;

            return item;
        }

        public void Delete(int id)
        {
            m_Items.Remove(id);
        }
    }

    /// <summary>
    /// The host's cache, kept in memory.
    /// </summary>
    public partial class CacheContainer : ICacheContainer
    {
    }
}
