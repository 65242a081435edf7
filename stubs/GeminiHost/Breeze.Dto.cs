// Stands in for the Gemini host's API: Solvalix.Gemini.Commons.Dto objects Breeze reads.
namespace Solvalix.Gemini.Commons.Dto
{
    using global::System;
    using global::System.Collections.Generic;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Commons.Permissions;

    public partial class IssueDto
    {
        public string Description
        {
            get { return Entity.Description; }
        }

        public DateTime Created
        {
            get { return Entity.Created; }
        }

        public ProjectDto Project { get; set; }

        /// <summary>
        /// The comments, newest first.
        /// </summary>
        public List<IssueCommentDto> Comments { get; set; } = new List<IssueCommentDto>();

        public List<IssueAuditDto> History { get; set; } = new List<IssueAuditDto>();

        public List<IssueLinkDto> Links { get; set; } = new List<IssueLinkDto>();
    }

    public partial class ProjectDto
    {
        public Project Entity { get; set; }

        public int Id
        {
            get { return Entity.Id; }
        }

        public int TemplateId
        {
            get { return Entity.TemplateId; }
        }
    }

    public partial class IssueCommentDto
    {
        public IssueCommentDto(IssueComment comment)
        {
            Entity = comment;
        }

        public IssueComment Entity { get; set; }

        public List<IssueAttachmentDto> Attachments { get; set; } = new List<IssueAttachmentDto>();
    }

    public partial class IssueAttachmentDto
    {
        public IssueAttachment Entity { get; set; }
    }

    /// <summary>
    /// An audit entry with its time in the user's zone and its text.
    /// </summary>
    public partial class IssueAuditDto
    {
        public IssueAudit Entity { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// The change as text, set by IssueManager.FormatAuditEntry.
        /// </summary>
        public string Text { get; set; }
    }

    /// <summary>
    /// A link of the issue: both ends.
    /// </summary>
    public partial class IssueLinkDto
    {
        public IssueDto Issue { get; set; }

        public IssueDto OtherIssue { get; set; }
    }

    public partial class UserDto
    {
        public string Fullname
        {
            get { return Entity.Fullname; }
        }

        public bool IsGlobalAdmin { get; set; }

        /// <summary>
        /// The user's time zone (a system time zone id); empty for UTC.
        /// </summary>
        public string TimeZone { get; set; }
    }

    public partial class StatusDto
    {
        public Status Entity { get; set; }
    }

    public partial class VersionDto
    {
        public Entity.Version Entity { get; set; }
    }

    public partial class LanguageDto
    {
        public Language Entity { get; set; }
    }

    /// <summary>
    /// A canned text.
    /// </summary>
    public partial class TemplatedContentResponseDto
    {
        public TemplatedContentResponse Entity { get; set; }

        public int Id
        {
            get { return Entity.Id; }
        }

        public string Name
        {
            get { return Entity.Name; }
        }
    }

    public partial class UserContext
    {
        private PermissionsManager m_PermissionsManager;

        /// <summary>
        /// The issue the request is about.
        /// </summary>
        public IssueDto Issue { get; set; }

        /// <summary>
        /// What the user may do.
        /// </summary>
        public PermissionsManager PermissionsManager
        {
            get { return m_PermissionsManager ?? (m_PermissionsManager = new PermissionsManager(this)); }
        }
    }
}

namespace Solvalix.Gemini.Commons.Permissions
{
    using global::System.Collections.Generic;
    using Solvalix.Gemini.Commons.Dto;

    public enum UserAction
    {
        AddComments,
        Write
    }

    public enum ItemAction
    {
        None,
        Write
    }

    public enum ItemAttributeVisibility
    {
        PublicVisibility,
        PrivateVisibility,
        BreezeVisibility,
        IssueComment
    }

    /// <summary>
    /// The user's rights: a global administrator may do everything; others may see the issues of
    /// the projects they read and change those of the projects they write.
    /// </summary>
    public partial class PermissionsManager
    {
        private readonly UserContext m_UserContext;

        public PermissionsManager(UserContext userContext)
        {
            m_UserContext = userContext;
        }

        /// <summary>
        /// The projects whose issues the user may see.
        /// </summary>
        public HashSet<int> ReadProjects { get; } = new HashSet<int>();

        /// <summary>
        /// The projects whose issues the user may change and comment on (and reply to by e-mail).
        /// </summary>
        public HashSet<int> WriteProjects { get; } = new HashSet<int>();

        private bool IsAdmin
        {
            get { return m_UserContext.User != null && m_UserContext.User.IsGlobalAdmin; }
        }

        public bool CanSeeItem(ProjectDto project, IssueDto issue)
        {
            return IsAdmin || ReadProjects.Contains(project.Id) || WriteProjects.Contains(project.Id);
        }

        public bool CanDoAction(UserAction action, ItemAttributeVisibility visibility, ProjectDto project, IssueDto issue)
        {
            return IsAdmin || WriteProjects.Contains(project.Id);
        }

        public bool CanSeeAttribute(ItemAction action, ItemAttributeVisibility visibility, ProjectDto project, IssueDto issue)
        {
            return action == ItemAction.Write ? CanDoAction(UserAction.Write, visibility, project, issue) : CanSeeItem(project, issue);
        }

        /// <summary>
        /// Whether the user may see (or, for Write, use) an app's control on the issue.
        /// </summary>
        public bool CanSeeCustom(ItemAction action, string controlId, ProjectDto project, IssueDto issue)
        {
            return CanSeeAttribute(action, ItemAttributeVisibility.PublicVisibility, project, issue);
        }
    }
}
