// Stands in for the Gemini host's API: the host's own repositories (issues in the host's database, the rest in
// memory) and cache behind IGeminiContext/ICacheContainer.
namespace Solvalix.Gemini.Infrastructure
{
    using System.Collections.Generic;
    using System.Linq;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Contracts.Caching;
    using Solvalix.Gemini.Extensibility;

    /// <summary>
    /// The host's repositories.
    /// </summary>
    public partial class GeminiContext : IGeminiContext
    {
        public IssueStore Issues { get; } = new IssueStore();

        public MemoryStore<Project> Projects { get; } = new MemoryStore<Project>();
    }

    /// <summary>
    /// The issues, in the host's table gemini_issues (0 gets the next id when created).
    /// </summary>
    public partial class IssueStore
    {
        private const string Columns = "projectid, title, description, reportedby, created, revised, closed, typeid, statusid, mailboxid, fixedinversionid, originatortype, originatordata";

        private const string Values = "@ProjectId, @Title, @Description, @ReportedBy, @Created, @Revised, @Closed, @TypeId, @StatusId, @MailboxId, @FixedInVersionId, @OriginatorType, @OriginatorData";

        public Issue Create(Issue issue)
        {
            issue.Id = SQLService.Instance.RunQuery<int>($@"INSERT INTO gemini_issues (issueid, {Columns})
                VALUES (CASE @Id WHEN 0 THEN (SELECT COALESCE(MAX(issueid), 0) + 1 FROM gemini_issues) ELSE @Id END, {Values}) RETURNING issueid", issue).Single();

            return issue;
        }

        /// <summary>
        /// The issue of that id, or null.
        /// </summary>
        public Issue Get(int id)
        {
            return SQLService.Instance.RunQuery<Issue>($"SELECT issueid AS id, {Columns} FROM gemini_issues WHERE issueid = @id", new { id }).SingleOrDefault();
        }

        public List<Issue> GetAll()
        {
            return SQLService.Instance.RunQuery<Issue>($"SELECT issueid AS id, {Columns} FROM gemini_issues ORDER BY issueid");
        }

        public Issue Update(Issue issue)
        {
            SQLService.Instance.ExecuteQuery($"UPDATE gemini_issues SET ({Columns}) = ({Values}) WHERE issueid = @Id", issue);

            return issue;
        }

        public void Delete(int id)
        {
            SQLService.Instance.ExecuteQuery("DELETE FROM gemini_issues WHERE issueid = @id", new { id });
        }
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
