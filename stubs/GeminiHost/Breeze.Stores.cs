// Stands in for the Gemini host's API: the host's repositories Breeze reads and writes (IGeminiContext); comments
// (with their attachments), the issues' history and the e-mails that came in are kept in the host's database, the rest in memory.
namespace Solvalix.Gemini.Contracts.Business
{
    using global::System.Collections.Generic;
    using Solvalix.Gemini.Commons.Breeze;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Breeze;
    using Solvalix.Gemini.Infrastructure;

    public partial interface IGeminiContext
    {
        MemoryStore<User> Users { get; }
        IssueCommentStore IssueComments { get; }
        IssueAuditStore IssueAudits { get; }
        List<IssueLink> IssueLinks { get; }
        List<Status> Statuses { get; }
        List<LinkType> LinkTypes { get; }
        MemoryStore<Version> Versions { get; }
        List<Language> Languages { get; }
        List<AlertTemplate> AlertTemplates { get; }
        MemoryStore<TemplatedContentResponse> TemplatedContents { get; }
        IssueWidgetStore IssueWidgetStore { get; }
        IGlobalConfigurationWidgetStore GlobalConfigurationWidgetStore { get; }
        IEnquiries Enquiries { get; }
        MemoryStore<EnquiryMailbox> EnquiryMailboxes { get; }
        MemoryStore<EnquiryQueue> EnquiryQueues { get; }
        MemoryStore<EnquirySmtpServer> EnquirySmtpServers { get; }
        MemoryStore<BreezeCloseTicketOptions> BreezeCloseTicketOptionsBusiness { get; }

        /// <summary>
        /// The mailbox messages already dealt with.
        /// </summary>
        List<MailboxMessage> MailboxMessages { get; }

        /// <summary>
        /// The e-mails waiting on the mail servers, by mailbox id.
        /// </summary>
        Dictionary<int, List<System.Net.Mail.MailMessage>> MailServer { get; }
    }

    /// <summary>
    /// Apps' system-wide settings, stored as JSON.
    /// </summary>
    public partial interface IGlobalConfigurationWidgetStore
    {
        GlobalConfigurationWidgetData<T> Get<T>(string appId);

        void Save<T>(string appId, T value);
    }
}

namespace Solvalix.Gemini.Contracts.Breeze
{
    using global::System.Collections.Generic;
    using Solvalix.Gemini.Commons.Breeze;

    /// <summary>
    /// The e-mails that came in, by issue.
    /// </summary>
    public partial interface IEnquiries
    {
        List<Enquiry> GetByIssueId(int issueId);

        Enquiry Create(Enquiry enquiry);
    }
}

namespace Solvalix.Gemini.Infrastructure
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using Newtonsoft.Json;
    using Solvalix.Gemini.Commons.Breeze;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Breeze;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Extensibility;

    public partial class GeminiContext
    {
        public MemoryStore<User> Users { get; } = new MemoryStore<User>();
        public IssueCommentStore IssueComments { get; } = new IssueCommentStore();
        public IssueAuditStore IssueAudits { get; } = new IssueAuditStore();
        public List<IssueLink> IssueLinks { get; } = new List<IssueLink>();
        public List<Status> Statuses { get; } = new List<Status>();
        public List<LinkType> LinkTypes { get; } = new List<LinkType>();
        public MemoryStore<Commons.Entity.Version> Versions { get; } = new MemoryStore<Commons.Entity.Version>();
        public List<Language> Languages { get; } = new List<Language>();
        public List<AlertTemplate> AlertTemplates { get; } = new List<AlertTemplate>();
        public MemoryStore<TemplatedContentResponse> TemplatedContents { get; } = new MemoryStore<TemplatedContentResponse>();
        public IssueWidgetStore IssueWidgetStore { get; } = new IssueWidgetStore();
        public IGlobalConfigurationWidgetStore GlobalConfigurationWidgetStore { get; } = new GlobalConfigurationWidgetStore();
        public IEnquiries Enquiries { get; } = new EnquiryStore();
        public MemoryStore<EnquiryMailbox> EnquiryMailboxes { get; } = new MemoryStore<EnquiryMailbox>();
        public MemoryStore<EnquiryQueue> EnquiryQueues { get; } = new MemoryStore<EnquiryQueue>();
        public MemoryStore<EnquirySmtpServer> EnquirySmtpServers { get; } = new MemoryStore<EnquirySmtpServer>();
        public MemoryStore<BreezeCloseTicketOptions> BreezeCloseTicketOptionsBusiness { get; } = new MemoryStore<BreezeCloseTicketOptions>();
        public List<MailboxMessage> MailboxMessages { get; } = new List<MailboxMessage>();
        public Dictionary<int, List<System.Net.Mail.MailMessage>> MailServer { get; } = new Dictionary<int, List<System.Net.Mail.MailMessage>>();
    }

    /// <summary>
    /// The issues' comments, in the host's table gemini_issuecomments (its username is the comment's
    /// Fullname), with their attachments in gemini_issueattachments.
    /// </summary>
    public partial class IssueCommentStore
    {
        private const string Columns = "userid, issueid, projectid, comment, username, isclosing, visibility, originatortype, originatordata";

        private const string Values = "@UserId, @IssueId, @ProjectId, @Comment, @Fullname, @IsClosing, @Visibility, @OriginatorType, @OriginatorData";

        public IssueComment Create(IssueComment comment)
        {
            comment.Id = SQLService.Instance.RunQuery<int>($"INSERT INTO gemini_issuecomments ({Columns}) VALUES ({Values}) RETURNING commentid", comment).Single();
            SQLService.Instance.ExecuteQuery(@"INSERT INTO gemini_issueattachments (projectid, issueid, commentid, contenttype, contentlength, thefilename, filecontent)
                VALUES (@ProjectId, @IssueId, @CommentId, @ContentType, @ContentLength, @Name, @Content)",
                comment.Attachments.Select(a => new { a.ProjectId, a.IssueId, CommentId = comment.Id, a.ContentType, a.ContentLength, a.Name, a.Content }));

            return comment;
        }

        /// <summary>
        /// The issue's comments, oldest first.
        /// </summary>
        public List<IssueComment> GetByIssue(int issueId)
        {
            var comments = SQLService.Instance.RunQuery<IssueComment>($"SELECT commentid AS id, username AS fullname, {Columns} FROM gemini_issuecomments WHERE issueid = @issueId ORDER BY commentid", new { issueId });
            comments.ForEach(c => c.Attachments = SQLService.Instance.RunQuery<IssueAttachment>(@"SELECT projectid, issueid, contenttype, contentlength, thefilename AS name, filecontent AS content
                FROM gemini_issueattachments WHERE commentid = @Id ORDER BY fileid", c));

            return comments;
        }

        public IssueComment Update(IssueComment comment)
        {
            SQLService.Instance.ExecuteQuery($"UPDATE gemini_issuecomments SET ({Columns}) = ({Values}) WHERE commentid = @Id", comment);

            return comment;
        }

        public void Delete(int id)
        {
            SQLService.Instance.ExecuteQuery("DELETE FROM gemini_issueattachments WHERE commentid = @id; DELETE FROM gemini_issuecomments WHERE commentid = @id", new { id });
        }
    }

    /// <summary>
    /// The issues' history, in the host's table gemini_issueaudit, with the issue's project and the user's name.
    /// </summary>
    public partial class IssueAuditStore
    {
        public IssueAudit Create(IssueAudit audit)
        {
            audit.Id = SQLService.Instance.RunQuery<int>(@"INSERT INTO gemini_issueaudit (issueid, projectid, userid, username, fieldchanged, valuebefore, valueafter, created)
                SELECT issueid, projectid, @UserId, (SELECT username FROM gemini_users WHERE userid = @UserId), @FieldChanged, @ValueBefore, @ValueAfter, @Created
                FROM gemini_issues WHERE issueid = @IssueId RETURNING auditid", audit).Single();

            return audit;
        }

        public List<IssueAudit> GetByIssue(int issueId)
        {
            return SQLService.Instance.RunQuery<IssueAudit>("SELECT auditid AS id, issueid, userid, created, fieldchanged, valuebefore, valueafter FROM gemini_issueaudit WHERE issueid = @issueId ORDER BY auditid", new { issueId });
        }
    }

    /// <summary>
    /// The e-mails that came in, in Breeze's table breeze_enquiry.
    /// </summary>
    public partial class EnquiryStore : IEnquiries
    {
        public List<Enquiry> GetByIssueId(int issueId)
        {
            return SQLService.Instance.RunQuery<Enquiry>("SELECT enquiryid AS id, queueid, projectid, issueid, enquirydata, rawenquiry, rawid, created FROM breeze_enquiry WHERE issueid = @issueId ORDER BY enquiryid", new { issueId });
        }

        public Enquiry Create(Enquiry enquiry)
        {
            enquiry.Id = SQLService.Instance.RunQuery<int>(@"INSERT INTO breeze_enquiry (queueid, projectid, issueid, enquirydata, rawenquiry, rawid, created)
                VALUES (@QueueId, @ProjectId, @IssueId, @EnquiryData, @RawEnquiry, @RawId, @Created) RETURNING enquiryid", enquiry).Single();

            return enquiry;
        }
    }

    /// <summary>
    /// Apps' data per issue, stored as JSON.
    /// </summary>
    public partial class IssueWidgetStore
    {
        private readonly Dictionary<string, string> m_Items = new Dictionary<string, string>();

        /// <summary>
        /// The app's data for the issue, or null.
        /// </summary>
        public IssueWidgetData<T> Get<T>(int issueId, string appId, string controlId)
        {
            string json;

            return m_Items.TryGetValue(Key(issueId, appId, controlId), out json) ? JsonConvert.DeserializeObject<IssueWidgetData<T>>(json) : null;
        }

        public void Save<T>(IssueWidgetData<T> data)
        {
            m_Items[Key(data.IssueId, data.AppId, data.ControlId)] = JsonConvert.SerializeObject(data);
        }

        private static string Key(int issueId, string appId, string controlId)
        {
            return $"{issueId}/{appId}/{controlId}".ToUpperInvariant();
        }
    }

    public partial class GlobalConfigurationWidgetStore : IGlobalConfigurationWidgetStore
    {
        private readonly Dictionary<string, string> m_Items = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The app's settings, or null.
        /// </summary>
        public GlobalConfigurationWidgetData<T> Get<T>(string appId)
        {
            string json;

            return m_Items.TryGetValue(appId, out json) ? new GlobalConfigurationWidgetData<T>() { AppId = appId, Value = JsonConvert.DeserializeObject<T>(json) } : null;
        }

        public void Save<T>(string appId, T value)
        {
            m_Items[appId] = JsonConvert.SerializeObject(value);
        }
    }

    /// <summary>
    /// The host's e-mail templates (IAlertTemplates) on the running host's repositories.
    /// </summary>
    public partial class AlertTemplateRepository : IAlertTemplates
    {
        public List<AlertTemplate> GetAll()
        {
            return new List<AlertTemplate>(GeminiApp.GeminiContext().AlertTemplates);
        }
    }

    /// <summary>
    /// The mail servers behind the mailboxes: the running host's MailServer holds the e-mails waiting.
    /// </summary>
    public partial class EnquiryMailboxRepository : IEnquiryMailboxRepository
    {
        public List<System.Net.Mail.MailMessage> GetMessages(EnquiryMailbox mailbox)
        {
            List<System.Net.Mail.MailMessage> messages;

            return GeminiApp.GeminiContext().MailServer.TryGetValue(mailbox.Id, out messages) ? new List<System.Net.Mail.MailMessage>(messages) : new List<System.Net.Mail.MailMessage>();
        }

        public void MarkRead(EnquiryMailbox mailbox, List<string> messageIds)
        {
            List<System.Net.Mail.MailMessage> messages;

            if (mailbox.Mode == MailboxMode.POP && GeminiApp.GeminiContext().MailServer.TryGetValue(mailbox.Id, out messages))
            {
                messages.RemoveAll(m => messageIds.Contains(m.Headers["Message-ID"]));
            }
        }
    }

    public partial class EnquirySmtpServerRepository : IEnquirySmtpServerRepository
    {
    }
}

namespace Solvalix.Gemini.Contracts.Business
{
    using global::System.Collections.Generic;
    using Solvalix.Gemini.Commons.Entity;

    /// <summary>
    /// The host's e-mail templates.
    /// </summary>
    public partial interface IAlertTemplates
    {
        List<AlertTemplate> GetAll();
    }
}
