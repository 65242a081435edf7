// Stands in for the Gemini host's API: Solvalix.Gemini.Infrastructure.Managers (and .Helpers) as Breeze calls them,
// on the host's repositories.
namespace Solvalix.Gemini.Infrastructure.Managers
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using Solvalix.Foundation.Commons.Extensions;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Breeze;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Contracts.Caching;

    public partial class IssueManager
    {
        /// <summary>
        /// The issue with its project, comments (newest first), history and links, or null.
        /// </summary>
        public IssueDto Get(int id)
        {
            var issue = GeminiContext.Issues.Get(id);
            if (issue == null)
            {
                return null;
            }

            var dto = ConvertToDto(issue);
            dto.Comments = GeminiContext.IssueComments.GetByIssue(id).OrderByDescending(c => c.Id).Select(c => new IssueCommentDto(c) { Attachments = c.Attachments.Select(Convert).ToList() }).ToList();
            dto.History = GetHistory(dto);
            dto.Links = GeminiContext.IssueLinks.FindAll(l => l.IssueId == id || l.OtherIssueId == id)
                .Select(l => new IssueLinkDto() { Issue = ConvertToDto(GeminiContext.Issues.Get(l.IssueId)), OtherIssue = ConvertToDto(GeminiContext.Issues.Get(l.OtherIssueId)) }).ToList();

            return dto;
        }

        /// <summary>
        /// The issue as Get(id); the host may answer from its cache, the stand-in has none.
        /// </summary>
        public IssueDto Get(int id, bool useCache)
        {
            return Get(id);
        }

        /// <summary>
        /// Drops the host's cached issues; the stand-in keeps no cache.
        /// </summary>
        public void ClearCache()
        {
        }

        /// <summary>
        /// Drops the issue from the host's cache; the stand-in keeps no cache.
        /// </summary>
        public void RemoveFromCache(int issueId)
        {
        }

        /// <summary>
        /// Stores the comment (and its attachments) and logs it in the issue's history.
        /// </summary>
        public IssueCommentDto IssueCommentCreate(IssueComment comment)
        {
            GeminiContext.IssueComments.Create(comment);
            Audit(comment.IssueId, "AssociatedComments", null, comment.Id.ToString());

            return new IssueCommentDto(comment) { Attachments = comment.Attachments.Select(Convert).ToList() };
        }

        public void IssueCommentDelete(int commentId)
        {
            GeminiContext.IssueComments.Delete(commentId);
        }

        public IssueAttachmentDto Convert(IssueAttachment attachment)
        {
            return new IssueAttachmentDto() { Entity = attachment };
        }

        public IssueDto Update(IssueDto issue)
        {
            Update(issue.Entity);

            return Get(issue.Id);
        }

        /// <summary>
        /// Stores the issue: a final status closes it, any other opens it; the status is logged.
        /// </summary>
        public Issue Update(Issue issue)
        {
            var status = GeminiContext.Statuses.Find(s => s.Id == issue.StatusId);
            var closed = status != null && status.IsFinal;

            if (closed != issue.Closed.HasValue)
            {
                issue.Closed = closed ? DateTime.UtcNow : (DateTime?)null;
            }

            issue.Revised = DateTime.UtcNow;
            GeminiContext.Issues.Update(issue);
            Audit(issue.Id, "Status", null, status?.Label);

            return issue;
        }

        public void IssueLinkCreate(int issueId, int otherIssueId, int linkTypeId)
        {
            GeminiContext.IssueLinks.Add(new IssueLink() { IssueId = issueId, OtherIssueId = otherIssueId, LinkTypeId = linkTypeId });
        }

        /// <summary>
        /// The issue's history, newest first, dated in the user's time zone.
        /// </summary>
        public List<IssueAuditDto> GetHistory(IssueDto issue)
        {
            return GeminiContext.IssueAudits.GetByIssue(issue.Id).OrderByDescending(a => a.Created)
                .Select(a => new IssueAuditDto() { Entity = a, Date = a.Created.ToLocal(UserContext.User?.TimeZone) }).ToList();
        }

        /// <summary>
        /// Writes the change as text, e.g. "Status: Open → Closed".
        /// </summary>
        public void FormatAuditEntry(IssueDto issue, IssueAuditDto entry)
        {
            entry.Text = $"{entry.Entity.FieldChanged}: {entry.Entity.ValueBefore} → {entry.Entity.ValueAfter}";
        }

        private void Audit(int issueId, string field, string before, string after)
        {
            GeminiContext.IssueAudits.Create(new IssueAudit() { IssueId = issueId, UserId = UserContext.User?.Entity.Id, Created = DateTime.UtcNow, FieldChanged = field, ValueBefore = before, ValueAfter = after });
        }
    }

    /// <summary>
    /// The host's users.
    /// </summary>
    public partial class UserManager
    {
        public UserManager(ICacheContainer cache, UserContext userContext, IGeminiContext geminiContext)
        {
            GeminiContext = geminiContext;
            UserContext = userContext;
        }

        public IGeminiContext GeminiContext { get; }

        /// <summary>
        /// The user, or null.
        /// </summary>
        public UserDto Get(int userId)
        {
            var user = GeminiContext.Users.Get(userId);

            return user == null ? null : new UserDto() { Entity = user };
        }
    }

    /// <summary>
    /// The process templates' statuses and link types.
    /// </summary>
    public partial class MetaManager
    {
        private readonly IGeminiContext m_GeminiContext;

        public MetaManager(ICacheContainer cache, UserContext userContext, IGeminiContext geminiContext)
        {
            m_GeminiContext = geminiContext;
        }

        public List<LinkType> LinkTypeGetAll()
        {
            return new List<LinkType>(m_GeminiContext.LinkTypes);
        }

        public List<StatusDto> StatusGetAll()
        {
            return m_GeminiContext.Statuses.Select(s => new StatusDto() { Entity = s }).ToList();
        }
    }

    /// <summary>
    /// The projects' settings.
    /// </summary>
    public partial class ProjectManager
    {
        public ProjectManager(ICacheContainer cache, UserContext userContext, IGeminiContext geminiContext)
        {
            GeminiContext = geminiContext;
        }

        /// <summary>
        /// The values new items and comments of the project (and issue type) start with.
        /// </summary>
        public ProjectDefaultsDto GetDefaults(ProjectDto project, int typeId)
        {
            return new ProjectDefaultsDto() { Values = new ProjectDefaultValues() { CommentVisibility = project.Entity.CommentVisibility } };
        }
    }

    public partial class ProjectDefaultsDto
    {
        public ProjectDefaultValues Values { get; set; }
    }

    public partial class ProjectDefaultValues
    {
        public int CommentVisibility { get; set; }
    }

    /// <summary>
    /// The project versions.
    /// </summary>
    public partial class VersionManager
    {
        private readonly UserManager m_UserManager;

        public VersionManager(UserManager userManager)
        {
            m_UserManager = userManager;
        }

        /// <summary>
        /// The version, or null.
        /// </summary>
        public VersionDto Get(int versionId)
        {
            var version = m_UserManager.GeminiContext.Versions.Get(versionId);

            return version == null ? null : new VersionDto() { Entity = version };
        }
    }

    /// <summary>
    /// The languages the host offers.
    /// </summary>
    public partial class LanguageManager
    {
        private readonly IssueManager m_IssueManager;

        public LanguageManager(IssueManager issueManager)
        {
            m_IssueManager = issueManager;
        }

        public List<LanguageDto> GetActive()
        {
            return m_IssueManager.GeminiContext.Languages.FindAll(l => l.Active).Select(l => new LanguageDto() { Entity = l }).ToList();
        }
    }

    /// <summary>
    /// The canned texts.
    /// </summary>
    public partial class TemplatedContentManager
    {
        private readonly IssueManager m_IssueManager;

        public TemplatedContentManager(IssueManager issueManager)
        {
            m_IssueManager = issueManager;
        }

        /// <summary>
        /// The text, or null.
        /// </summary>
        public TemplatedContentResponseDto Get(int id)
        {
            var item = m_IssueManager.GeminiContext.TemplatedContents.Get(id);

            return item == null ? null : new TemplatedContentResponseDto() { Entity = item };
        }

        /// <summary>
        /// The texts offered for the project, in name order.
        /// </summary>
        public List<TemplatedContentResponseDto> GetByProject(int projectId)
        {
            return m_IssueManager.GeminiContext.TemplatedContents.GetAll().FindAll(t => t.Projects.Count == 0 || t.Projects.Contains(projectId))
                .OrderBy(t => t.Name).Select(t => new TemplatedContentResponseDto() { Entity = t }).ToList();
        }

        /// <summary>
        /// The texts offered for the project in one of the areas.
        /// </summary>
        public List<TemplatedContentResponseDto> GetByProjectAndArea(int projectId, ETemplateAssociatedAreas[] areas)
        {
            return GetByProject(projectId).FindAll(t => t.Entity.Areas.Any(areas.Contains));
        }
    }
}

namespace Solvalix.Gemini.Infrastructure.Helpers
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Security.Cryptography;
    using global::System.Text;
    using global::System.Web.Mvc;
    using Solvalix.Foundation.Commons.Extensions;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Contracts.Caching;
    using Solvalix.Gemini.Infrastructure.Managers;
    using Solvalix.Gemini.Models;

    /// <summary>
    /// Encrypts the host's secrets (passwords, ticket links) with AES under a key phrase.
    /// </summary>
    public static partial class SecretsHelper
    {
        /// <summary>
        /// The host's own key phrase: the GEMINI_SECRET environment variable, else one made for this run.
        /// </summary>
        public static string EncryptionKey { get; set; } = Environment.GetEnvironmentVariable("GEMINI_SECRET") ?? Guid.NewGuid().ToString("N");

        public static string Encrypt(string text, string key)
        {
            using (var aes = Create(key))
            using (var encryptor = aes.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(text);

                return System.Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// The text Encrypt made under the same key; anything else throws.
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            using (var aes = Create(key))
            using (var decryptor = aes.CreateDecryptor())
            {
                var bytes = System.Convert.FromBase64String(text);

                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static Aes Create(string key)
        {
            var aes = Aes.Create();
            using (var derive = new Rfc2898DeriveBytes(key, Encoding.UTF8.GetBytes("gemini-secrets"), 1000))
            {
                aes.Key = derive.GetBytes(32);
                aes.IV = derive.GetBytes(16);
            }

            return aes;
        }
    }

    /// <summary>
    /// The visibility groups a user may give comments.
    /// </summary>
    public static partial class GroupsHelper
    {
        /// <summary>
        /// Id and name of each group the user may choose: the project groups the user is a member of.
        /// </summary>
        public static List<Pair<int, string>> GetUserSelectableGroups(UserDto user)
        {
            return GeminiApp.GeminiContext().ProjectGroups.GetUserGroups(user.Entity.Id).Select(g => new Pair<int, string>(g.Id, g.Name)).ToList();
        }
    }

    public static partial class IssueHelper
    {
        /// <summary>
        /// The issue id in text such as "12", "WEB-12" or "GEM:12"; 0 when there is none.
        /// </summary>
        public static int GetIssueId(string text)
        {
            return text.GetIssueId();
        }

        /// <summary>
        /// The model of the issue's page, for its partial views.
        /// </summary>
        public static ViewIssueModel GetModel(IssueDto issue, ICacheContainer cache, UserContext userContext, IGeminiContext geminiContext, IssueManager issueManager, MetaManager metaManager, Controller controller, ViewIssueModel model)
        {
            if (model.Issue == null)
            {
                model.Issue = issue;
            }

            return model;
        }
    }
}
