// Stands in for the Gemini host's API: Solvalix.Gemini.Commons.Entity records Breeze reads and writes.
namespace Solvalix.Gemini.Commons.Entity
{
    using global::System;
    using global::System.Collections.Generic;

    /// <summary>
    /// Two values kept together.
    /// </summary>
    public partial class Pair<TKey, TValue>
    {
        public Pair()
        {
        }

        public Pair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }

        public TValue Value { get; set; }
    }

    /// <summary>
    /// Where an issue or comment came from.
    /// </summary>
    public enum IssueOriginatorType
    {
        None,
        EmailCreated,
        Updates,
        App,
        Email,
        Run
    }

    public partial class Issue
    {
        public int TypeId { get; set; }
        public int StatusId { get; set; }

        /// <summary>
        /// The Breeze mailbox the issue came in through, if any.
        /// </summary>
        public int? MailboxId { get; set; }

        public int? FixedInVersionId { get; set; }
        public IssueOriginatorType OriginatorType { get; set; }

        /// <summary>
        /// Who the issue came from: an address, or "name|address".
        /// </summary>
        public string OriginatorData { get; set; }
    }

    public partial class Project
    {
        /// <summary>
        /// The process template (statuses, link types) the project follows.
        /// </summary>
        public int TemplateId { get; set; }

        /// <summary>
        /// The visibility group new comments get by default.
        /// </summary>
        public int CommentVisibility { get; set; } = 1;
    }

    public partial class User
    {
        public string Email { get; set; }
        public string Firstname { get; set; }
        public string Surname { get; set; }

        public string Fullname
        {
            get { return (Firstname + " " + Surname).Trim(); }
        }
    }

    /// <summary>
    /// A comment on an issue.
    /// </summary>
    public partial class IssueComment
    {
        public int Id { get; set; }
        public int IssueId { get; set; }
        public int ProjectId { get; set; }
        public string Comment { get; set; }
        public int UserId { get; set; }
        public string Fullname { get; set; }
        public IssueOriginatorType OriginatorType { get; set; }
        public string OriginatorData { get; set; }
        public bool IsClosing { get; set; }

        /// <summary>
        /// The visibility group that may see the comment (1: everyone).
        /// </summary>
        public int Visibility { get; set; } = 1;

        public List<IssueAttachment> Attachments { get; set; } = new List<IssueAttachment>();

        /// <summary>
        /// True once the comment is stored.
        /// </summary>
        public bool IsExisting
        {
            get { return Id > 0; }
        }

        /// <summary>
        /// A comment needs its issue, project and some text.
        /// </summary>
        public bool IsValidForCreate()
        {
            return IssueId > 0 && ProjectId > 0 && !string.IsNullOrWhiteSpace(Comment);
        }
    }

    /// <summary>
    /// A file attached to an issue or to one of its comments.
    /// </summary>
    public partial class IssueAttachment
    {
        public int IssueId { get; set; }
        public int ProjectId { get; set; }
        public string Name { get; set; }
        public int ContentLength { get; set; }
        public string ContentType { get; set; }
        public byte[] Content { get; set; }
    }

    /// <summary>
    /// One change to an issue, as the host logs it.
    /// </summary>
    public partial class IssueAudit
    {
        public int Id { get; set; }
        public int IssueId { get; set; }
        public int? UserId { get; set; }
        public DateTime Created { get; set; }
        public string FieldChanged { get; set; }
        public string ValueBefore { get; set; }
        public string ValueAfter { get; set; }
    }

    /// <summary>
    /// A link between two issues.
    /// </summary>
    public partial class IssueLink
    {
        public int IssueId { get; set; }
        public int OtherIssueId { get; set; }
        public int LinkTypeId { get; set; }
    }

    /// <summary>
    /// A kind of link of a process template.
    /// </summary>
    public partial class LinkType
    {
        public int Id { get; set; }
        public int TemplateId { get; set; }
        public string Label { get; set; }
    }

    /// <summary>
    /// A status of a process template; a final status closes the issue.
    /// </summary>
    public partial class Status
    {
        public int Id { get; set; }
        public int TemplateId { get; set; }
        public string Label { get; set; }
        public bool IsFinal { get; set; }
    }

    /// <summary>
    /// A project version.
    /// </summary>
    public partial class Version
    {
        public int Id { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? ReleaseDate { get; set; }
    }

    /// <summary>
    /// A language the host offers.
    /// </summary>
    public partial class Language
    {
        public bool Active { get; set; }
    }

    /// <summary>
    /// A canned text (Razor) offered for the given projects (none: all) and areas.
    /// </summary>
    public partial class TemplatedContentResponse
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Response { get; set; }
        public List<int> Projects { get; set; } = new List<int>();
        public List<Solvalix.Gemini.Commons.Breeze.ETemplateAssociatedAreas> Areas { get; set; } = new List<Solvalix.Gemini.Commons.Breeze.ETemplateAssociatedAreas>();
    }

    /// <summary>
    /// The kinds of e-mail template.
    /// </summary>
    public enum AlertTemplateType
    {
        Custom,
        Breeze,
        BreezeGeneric
    }

    /// <summary>
    /// An e-mail template: Razor text for the body (and optionally the subject), for the given projects (none: all).
    /// </summary>
    public partial class AlertTemplate
    {
        public AlertTemplateType AlertType { get; set; }
        public AlertTemplateOptions Options { get; set; } = new AlertTemplateOptions();
        public string Content { get; set; }
        public List<int> Projects { get; set; } = new List<int>();

        public List<int> GetAssociatedProjects()
        {
            return new List<int>(Projects);
        }
    }

    public partial class AlertTemplateOptions
    {
        /// <summary>
        /// Razor text of the subject; empty for the standard subject.
        /// </summary>
        public string Subject { get; set; }
    }

    /// <summary>
    /// An app's data stored for one issue.
    /// </summary>
    public partial class IssueWidgetData<T>
    {
        public int IssueId { get; set; }
        public string AppId { get; set; }
        public string ControlId { get; set; }
        public T Value { get; set; }
    }

    /// <summary>
    /// An app's system-wide settings.
    /// </summary>
    public partial class GlobalConfigurationWidgetData<T>
    {
        public string AppId { get; set; }
        public T Value { get; set; }
    }
}
