// Stands in for the Gemini host's API: what the directory sync app (ActiveDirectory) calls on the host:
// its licence, repositories (stored directory groups, project groups, lookup rows), managers (users,
// project groups, custom fields), the timer job's test, the issue listener's before-save calls and the
// host's named events.
namespace Solvalix.Gemini
{
    public partial class LicenseSummary
    {
        /// <summary>
        /// Whether the licence is the free one; the stand-in holds no licence, so it is.
        /// </summary>
        public bool IsFree
        {
            get { return true; }
        }

        /// <summary>
        /// Whether the licence is a personal one; no licence is none.
        /// </summary>
        public bool IsGeminiPersonal()
        {
            return false;
        }

        /// <summary>
        /// The number of active users the licence allows; no licence allows none.
        /// </summary>
        public int MaxUsersAllowed
        {
            get { return 0; }
        }
    }

    public partial class GeminiLicense
    {
        /// <summary>
        /// Whether the licence is a trial; no licence is none.
        /// </summary>
        public bool IsTrial
        {
            get { return false; }
        }
    }
}

namespace Solvalix.Gemini.Contracts.Business
{
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Infrastructure;

    public partial interface IGeminiContext
    {
        /// <summary>
        /// The directory groups the host knows.
        /// </summary>
        MemoryStore<ActiveDirectoryGroup> ActiveDirectory { get; }

        ProjectGroupStore ProjectGroups { get; }
    }
}

namespace Solvalix.Gemini.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Solvalix.Gemini.Commons.Entity;

    public partial class GeminiContext
    {
        private ProjectGroupStore m_ProjectGroups;

        public MemoryStore<ActiveDirectoryGroup> ActiveDirectory { get; } = new MemoryStore<ActiveDirectoryGroup>();

        public ProjectGroupStore ProjectGroups
        {
            get { return m_ProjectGroups ?? (m_ProjectGroups = new ProjectGroupStore(this)); }
        }
    }

    /// <summary>
    /// The project groups, their members and the directory groups mapped to them.
    /// </summary>
    public partial class ProjectGroupStore : MemoryStore<ProjectGroup>
    {
        private readonly GeminiContext m_Context;

        public ProjectGroupStore(GeminiContext context)
        {
            m_Context = context;
        }

        public MemoryStore<ProjectGroupMembership> Memberships { get; } = new MemoryStore<ProjectGroupMembership>();

        public MemoryStore<ActiveDirectoryGroupMapping> Mappings { get; } = new MemoryStore<ActiveDirectoryGroupMapping>();

        /// <summary>
        /// The groups the user is a member of (for any project), in id order.
        /// </summary>
        public List<ProjectGroup> GetUserGroups(int userId)
        {
            return Memberships.GetAll().Where(m => m.UserId == userId).Select(m => Get(m.ProjectGroupId)).Where(g => g != null).Distinct().OrderBy(g => g.Id).ToList();
        }

        /// <summary>
        /// The mappings whose project group and directory group both still exist.
        /// </summary>
        public List<ActiveDirectoryGroupMapping> GetActiveGroupMappings()
        {
            return Mappings.GetAll().FindAll(m => Get(m.ProjectGroupId) != null && m_Context.ActiveDirectory.Get(m.ADGroupId) != null);
        }

        public void UpdateActiveGroupMapping(ActiveDirectoryGroupMapping mapping)
        {
            if (Mappings.Get(mapping.Id) == null)
            {
                throw new InvalidOperationException($"No directory group mapping {mapping.Id}.");
            }

            Mappings.Update(mapping);
        }
    }

    public partial class CustomFieldStore
    {
        private readonly List<KeyValuePair<int, CustomFieldLookupData>> m_Lookups = new List<KeyValuePair<int, CustomFieldLookupData>>();

        /// <summary>
        /// The rows of the lookup field's list, in the order they were added.
        /// </summary>
        public List<CustomFieldLookupData> LoadLookup(CustomField field)
        {
            return Stored.CopyAll(m_Lookups.Where(l => l.Key == field.Id).Select(l => l.Value));
        }

        /// <summary>
        /// Adds a row (key, text) to the lookup field's list; sortValue orders it where the list is
        /// sorted (LookupSortField), which the stand-in's lists are not.
        /// </summary>
        public void InsertCustomFieldLookupRow(CustomField field, string key, int? projectId, string value, string sortValue)
        {
            m_Lookups.Add(new KeyValuePair<int, CustomFieldLookupData>(field.Id, new CustomFieldLookupData() { ProjectId = projectId, Key = key, Value = value }));
        }

        /// <summary>
        /// Sets the text column (textField, the field's LookupTextField) of the row with that key.
        /// </summary>
        public void UpdateCustomFieldLookupRow(CustomField field, string key, string textField, string value)
        {
            foreach (var row in m_Lookups.Where(l => l.Key == field.Id && l.Value.Key == key))
            {
                row.Value.Value = value;
            }
        }
    }
}

namespace Solvalix.Gemini.Infrastructure.Managers
{
    using System.Collections.Generic;
    using System.Linq;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;

    public partial class UserManager
    {
        public UserManager(IssueManager issueManager)
            : this(issueManager.Cache, issueManager.UserContext, issueManager.GeminiContext)
        {
        }

        /// <summary>
        /// Every user, active or not, with the project groups each is a member of.
        /// </summary>
        public List<UserDto> GetAll()
        {
            return GeminiContext.Users.GetAll().Select(u => new UserDto() { Entity = u, ProjectGroups = GeminiContext.ProjectGroups.GetUserGroups(u.Id) }).ToList();
        }

        public int GetActiveUserCount()
        {
            return GeminiContext.Users.GetAll().Count(u => u.Active);
        }

        /// <summary>
        /// Stores the new user (it gets the next id).
        /// </summary>
        public UserDto Create(User user)
        {
            return new UserDto() { Entity = GeminiContext.Users.Create(user) };
        }

        public User Update(User user)
        {
            return GeminiContext.Users.Update(user);
        }
    }

    /// <summary>
    /// The project groups and their members.
    /// </summary>
    public partial class ProjectGroupManager
    {
        private readonly IssueManager m_IssueManager;

        public ProjectGroupManager(IssueManager issueManager)
        {
            m_IssueManager = issueManager;
        }

        /// <summary>
        /// The group, or null.
        /// </summary>
        public ProjectGroup Get(int groupId)
        {
            return m_IssueManager.GeminiContext.ProjectGroups.Get(groupId);
        }

        public ProjectGroupMembership CreateMembership(ProjectGroupMembership membership)
        {
            return m_IssueManager.GeminiContext.ProjectGroups.Memberships.Create(membership);
        }

        /// <summary>
        /// Ends the user's membership of the group for the project (null: for all projects).
        /// </summary>
        public void DeleteMembership(int groupId, int userId, int? projectId)
        {
            var memberships = m_IssueManager.GeminiContext.ProjectGroups.Memberships;
            foreach (var membership in memberships.GetAll().Where(m => m.ProjectGroupId == groupId && m.UserId == userId && m.ProjectId == projectId))
            {
                memberships.Delete(membership.Id);
            }
        }
    }

    public partial class CustomFieldManager
    {
        public CustomFieldManager(IssueManager issueManager)
            : this(issueManager.Cache, issueManager.UserContext, issueManager.GeminiContext)
        {
        }
    }
}

namespace Solvalix.Gemini.Infrastructure.TimerJobs
{
    using Solvalix.Gemini.Infrastructure.Managers;

    public abstract partial class TimerJob
    {
        /// <summary>
        /// Tries the job's settings (the host's "test" button); log tells what was found. A job that
        /// has nothing to try passes.
        /// </summary>
        public virtual bool Test(IssueManager issueManager, out string log)
        {
            log = string.Empty;

            return true;
        }
    }
}

namespace Solvalix.Gemini.Extensibility.Events
{
    using System;
    using System.Collections.Generic;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Business;

    public partial class IssueDtoEventArgs
    {
        /// <summary>
        /// The user making the change.
        /// </summary>
        public User User { get; set; }
    }

    public abstract partial class AbstractIssueListener
    {
        /// <summary>
        /// Before a new issue is stored: the issue to store.
        /// </summary>
        public virtual IssueDto BeforeCreateFull(IssueDtoEventArgs args)
        {
            return args.Issue;
        }

        /// <summary>
        /// Before a changed issue is stored: the issue to store.
        /// </summary>
        public virtual IssueDto BeforeUpdateFull(IssueDtoEventArgs args)
        {
            return args.Issue;
        }
    }

    public partial class GeminiEventDispatcher
    {
        private readonly Dictionary<string, List<Action<IGeminiContext, object>>> m_Named = new Dictionary<string, List<Action<IGeminiContext, object>>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Calls the handler whenever the host raises the named event (e.g. "ADWidgetDataUpdated").
        /// </summary>
        public void Subscribe(string name, Action<IGeminiContext, object> handler)
        {
            lock (m_Named)
            {
                List<Action<IGeminiContext, object>> handlers;
                if (!m_Named.TryGetValue(name, out handlers))
                {
                    m_Named[name] = handlers = new List<Action<IGeminiContext, object>>();
                }

                handlers.Add(handler);
            }
        }

        /// <summary>
        /// Raised by the host: calls the named event's handlers with the host's repositories and the data.
        /// </summary>
        public void Publish(string name, IGeminiContext context, object data)
        {
            List<Action<IGeminiContext, object>> handlers;
            lock (m_Named)
            {
                handlers = m_Named.TryGetValue(name, out handlers) ? new List<Action<IGeminiContext, object>>(handlers) : new List<Action<IGeminiContext, object>>();
            }

            foreach (var handler in handlers)
            {
                handler(context, data);
            }
        }
    }
}
