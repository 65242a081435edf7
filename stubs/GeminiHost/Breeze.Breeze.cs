// Stands in for the Gemini host's API: Solvalix.Gemini.Commons.Breeze and Contracts.Breeze (the host's e-mail
// ticket records and its mailbox/SMTP services).
namespace Solvalix.Gemini.Commons.Breeze
{
    using global::System;
    using global::System.Collections.Generic;
    using Solvalix.Gemini.Commons.Dto;

    /// <summary>
    /// An e-mail that came in through a mailbox, and the issue it went to.
    /// </summary>
    public partial class Enquiry
    {
        public int Id { get; set; }
        public int? QueueId { get; set; }
        public int? ProjectId { get; set; }
        public int IssueId { get; set; }

        /// <summary>
        /// The e-mail's addresses and subject as JSON (EmailEnquiryData).
        /// </summary>
        public string EnquiryData { get; set; }

        /// <summary>
        /// The e-mail's text.
        /// </summary>
        public string RawEnquiry { get; set; }

        /// <summary>
        /// The e-mail's message id.
        /// </summary>
        public string RawId { get; set; }

        public DateTime Created { get; set; }
        public EnquiryQueue EnquiryQueue { get; set; }
        public EnquiryMailbox EnquiryMailbox { get; set; }
    }

    /// <summary>
    /// A queue: the mailboxes whose e-mails become issues of its project.
    /// </summary>
    public partial class EnquiryQueue
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public int? ProjectId { get; set; }
        public List<EnquiryMailbox> EnquiryMailboxes { get; set; } = new List<EnquiryMailbox>();
    }

    /// <summary>
    /// Where canned texts are offered.
    /// </summary>
    public enum ETemplateAssociatedAreas
    {
        Breeze
    }

    public enum MailboxMode
    {
        POP,
        IMAP
    }

    /// <summary>
    /// A mailbox the host reads, and the SMTP server its replies go out through (none: the host's).
    /// </summary>
    public partial class EnquiryMailbox
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public int? SmtpServerId { get; set; }
        public MailboxMode Mode { get; set; }
    }

    public enum SmtpAuthenticationMode
    {
        None,
        Login,
        Plain,
        CramMD5,
        OAuth
    }

    public enum SmtpSslMode
    {
        None,
        Implicit,
        Explicit,
        Auto
    }

    /// <summary>
    /// An SMTP server and how to log on to it.
    /// </summary>
    public partial class EnquirySmtpServer
    {
        public int Id { get; set; }
        public string Server { get; set; }
        public int ServerPort { get; set; }
        public SmtpAuthenticationMode AuthMode { get; set; }
        public System.Text.Encoding EncodingType { get; set; }
        public bool PopBeforeSmtp { get; set; }
        public SmtpSslMode SslMode { get; set; }
        public bool UseSsl { get; set; }
        public string Username { get; set; }

        /// <summary>
        /// The password, encrypted with the host's key.
        /// </summary>
        public string Password { get; set; }

        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TokenStore { get; set; }
        public string OAuthProvider { get; set; }
        public string Scopes { get; set; }
        public string TenantId { get; set; }
    }

    /// <summary>
    /// A mailbox message the host has dealt with, by its mail server id.
    /// </summary>
    public partial class MailboxMessage
    {
        public int MailboxId { get; set; }
        public string UId { get; set; }
    }

    /// <summary>
    /// The addresses and subject of an e-mail, in or out.
    /// </summary>
    public partial class EmailEnquiryData
    {
        public string FromEmail { get; set; }
        public string FromName { get; set; }
        public string ToEmail { get; set; }
        public string ToDisplayName { get; set; }
        public string CcEmail { get; set; }
        public string BccEmail { get; set; }
        public string SubjectLine { get; set; }
    }

    /// <summary>
    /// An enquiry on its way into an issue: what it became, and why it stopped.
    /// </summary>
    public partial class ProcessBag
    {
        public Enquiry Enquiry { get; set; }
        public EnquiryMailbox EnquiryMailbox { get; set; }
        public EnquiryQueue EnquiryQueue { get; set; }
        public IssueDto Issue { get; set; }
        public IssueCommentDto Comment { get; set; }
        public List<string> Message { get; set; } = new List<string>();

        /// <summary>
        /// True when the enquiry cannot be made into an issue and must not be tried again.
        /// </summary>
        public bool Abort { get; set; }
    }

    /// <summary>
    /// Breeze's settings: the addresses replies may be sent from, and the mailbox poll schedule.
    /// </summary>
    public partial class BreezeReplyOptions
    {
        public List<BreezeEmailProjects> Emails { get; set; } = new List<BreezeEmailProjects>();

        /// <summary>
        /// The timer schedule (stored as JSON).
        /// </summary>
        public object Interval { get; set; }

        /// <summary>
        /// An address replies may come from ("{current-user}": the replying user's), for the given projects (none: all).
        /// </summary>
        public partial class BreezeEmailProjects
        {
            public int Id { get; set; }
            public string Email { get; set; }
            public bool Active { get; set; }
            public bool UseUserFullname { get; set; }
            public List<int> Projects { get; set; } = new List<int>();
        }
    }

    /// <summary>
    /// How a ticket is closed from the link in an e-mail.
    /// </summary>
    public partial class BreezeCloseTicketOptions
    {
        public int Id { get; set; }
        public bool AllowFinalComment { get; set; }
        public string ConfirmationText { get; set; }
        public string FinalCommentText { get; set; }
        public string CommentButtonText { get; set; }

        /// <summary>
        /// The closed status, by process template id.
        /// </summary>
        public Dictionary<int, int> TemplateClosedStatus { get; set; } = new Dictionary<int, int>();
    }

    /// <summary>
    /// A reply as the reply API offers and takes it.
    /// </summary>
    public partial class EmailReplyOptions
    {
        public string To { get; set; }
        public string ToName { get; set; }
        public string Cc { get; set; }
        public string Bcc { get; set; }
        public string Reply { get; set; }
        public List<BreezeReplyOptions.BreezeEmailProjects> From { get; set; } = new List<BreezeReplyOptions.BreezeEmailProjects>();
        public int FromSelected { get; set; }
        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();

        public partial class EmailAttachment
        {
            public string Name { get; set; }
            public int ContentLength { get; set; }
            public string ContentType { get; set; }
            public byte[] Content { get; set; }
        }
    }
}

namespace Solvalix.Gemini.Contracts.Breeze
{
    using global::System.Collections.Generic;
    using Solvalix.Gemini.Commons.Breeze;

    /// <summary>
    /// The mail servers behind the mailboxes: the e-mails waiting in a mailbox.
    /// </summary>
    public partial interface IEnquiryMailboxRepository
    {
        /// <summary>
        /// The e-mails in the mailbox.
        /// </summary>
        List<System.Net.Mail.MailMessage> GetMessages(EnquiryMailbox mailbox);

        /// <summary>
        /// Marks the e-mails (by message id) as read: a POP mailbox deletes them, an IMAP one keeps them.
        /// </summary>
        void MarkRead(EnquiryMailbox mailbox, List<string> messageIds);
    }

    /// <summary>
    /// The SMTP servers' stored logons (OAuth tokens).
    /// </summary>
    public partial interface IEnquirySmtpServerRepository
    {
    }
}
