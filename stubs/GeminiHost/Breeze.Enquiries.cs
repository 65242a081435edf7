// Stands in for the Gemini host's API: Breeze's mailbox processing in the host (Infrastructure.Managers.Breeze,
// Business.Breeze): e-mails read from the mailboxes' mail servers (GeminiContext.MailServer) become enquiries,
// and enquiries become issues or comments.
namespace Solvalix.Gemini.Infrastructure.Managers.Breeze
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Text.RegularExpressions;
    using Solvalix.Foundation.Commons.Extensions;
    using Solvalix.Gemini.Commons.Breeze;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;

    public partial class EnquiryQueueManager
    {
        private readonly IssueManager m_IssueManager;

        public EnquiryQueueManager(IssueManager issueManager)
        {
            m_IssueManager = issueManager;
        }

        public List<EnquiryQueue> GetAll()
        {
            return m_IssueManager.GeminiContext.EnquiryQueues.GetAll();
        }
    }

    /// <summary>
    /// The mailbox messages already dealt with.
    /// </summary>
    public partial class EnquiryMailboxManager
    {
        private readonly IssueManager m_IssueManager;

        public EnquiryMailboxManager(IssueManager issueManager)
        {
            m_IssueManager = issueManager;
        }

        /// <summary>
        /// A page of the mailbox's dealt-with messages.
        /// </summary>
        public List<MailboxMessage> GetMessages(int mailboxId, int take, int skip)
        {
            return m_IssueManager.GeminiContext.MailboxMessages.FindAll(m => m.MailboxId == mailboxId).Skip(skip).Take(take).ToList();
        }

        /// <summary>
        /// Records the messages as dealt with, so they are not read again.
        /// </summary>
        public void UpdateMessages(List<MailboxMessage> messages)
        {
            var known = m_IssueManager.GeminiContext.MailboxMessages;
            known.AddRange(messages.Where(m => !known.Any(k => k.MailboxId == m.MailboxId && k.UId == m.UId)));
        }
    }

    /// <summary>
    /// Makes enquiries into issues, or into comments when the subject holds an issue key such as [WEB-12].
    /// </summary>
    public partial class EnquiryManager
    {
        private readonly IssueManager m_IssueManager;

        public EnquiryManager(IssueManager issueManager)
        {
            m_IssueManager = issueManager;
        }

        public ProcessBag Process(Enquiry enquiry)
        {
            var context = m_IssueManager.GeminiContext;
            var bag = new ProcessBag() { Enquiry = enquiry, EnquiryMailbox = enquiry.EnquiryMailbox, EnquiryQueue = enquiry.EnquiryQueue };
            var data = enquiry.EnquiryData.FromJson<EmailEnquiryData>() ?? new EmailEnquiryData();
            var key = Regex.Match(data.SubjectLine ?? string.Empty, @"\[(\w+)-(\d+)\]");
            var existing = key.Success ? m_IssueManager.Get(int.Parse(key.Groups[2].Value)) : null;

            if (existing != null && existing.IssueKey.Equals(key.Value.Trim('[', ']'), StringComparison.OrdinalIgnoreCase))
            {
                var comment = new IssueComment()
                {
                    IssueId = existing.Id,
                    ProjectId = existing.Entity.ProjectId,
                    Comment = enquiry.RawEnquiry,
                    Fullname = data.FromName,
                    OriginatorType = IssueOriginatorType.Email,
                    OriginatorData = data.ToJson()
                };
                bag.Comment = m_IssueManager.IssueCommentCreate(comment);
                enquiry.IssueId = existing.Id;
            }
            else
            {
                var project = context.Projects.Get(enquiry.ProjectId.GetValueOrDefault());
                if (project == null)
                {
                    bag.Abort = true;
                    bag.Message.Add($"'{data.SubjectLine}': the queue has no project.");
                    return bag;
                }

                var reporter = context.Users.GetAll().Find(u => string.Equals(u.Email, data.FromEmail, StringComparison.OrdinalIgnoreCase));
                var issue = new Issue()
                {
                    ProjectId = project.Id,
                    Title = data.SubjectLine.HasValue() ? data.SubjectLine : "(no subject)",
                    Description = enquiry.RawEnquiry,
                    ReportedBy = reporter == null ? 0 : reporter.Id,
                    MailboxId = enquiry.EnquiryMailbox == null ? (int?)null : enquiry.EnquiryMailbox.Id,
                    OriginatorType = IssueOriginatorType.EmailCreated,
                    OriginatorData = data.FromName.HasValue() ? data.FromName + "|" + data.FromEmail : data.FromEmail,
                    Created = DateTime.UtcNow,
                    Revised = DateTime.UtcNow
                };
                context.Issues.Create(issue);
                enquiry.IssueId = issue.Id;
            }

            enquiry.QueueId = enquiry.EnquiryQueue == null ? (int?)null : enquiry.EnquiryQueue.Id;
            enquiry.Created = DateTime.UtcNow;
            context.Enquiries.Create(enquiry);
            bag.Issue = m_IssueManager.Get(enquiry.IssueId);

            return bag;
        }
    }
}

namespace Solvalix.Gemini.Business.Breeze
{
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Net.Mail;
    using Solvalix.Foundation.Commons.Extensions;
    using Solvalix.Gemini.Commons.Breeze;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Breeze;

    /// <summary>
    /// Reads a mailbox's e-mails (by their Message-ID) into enquiries.
    /// </summary>
    public partial class EnquiryMailboxProcessor
    {
        private readonly string m_Url;
        private readonly IEnquiryMailboxRepository m_Repository;
        private readonly List<Pair<string, string>> m_References = new List<Pair<string, string>>();

        public EnquiryMailboxProcessor(string url, IEnquiryMailboxRepository repository)
        {
            m_Url = url;
            m_Repository = repository;
        }

        /// <summary>
        /// The mailbox's e-mails not dealt with yet, as enquiries, and the messages they were read from.
        /// </summary>
        public Pair<List<Enquiry>, List<MailboxMessage>> Process(EnquiryMailbox mailbox, HashSet<string> processed, ref string errors)
        {
            var result = new Pair<List<Enquiry>, List<MailboxMessage>>(new List<Enquiry>(), new List<MailboxMessage>());

            foreach (var message in m_Repository.GetMessages(mailbox))
            {
                var id = message.Headers["Message-ID"];
                if (id.IsEmpty())
                {
                    errors += $"'{message.Subject}' has no Message-ID. ";
                    continue;
                }

                if (processed.Contains(id))
                {
                    continue;
                }

                var data = new EmailEnquiryData()
                {
                    FromEmail = message.From?.Address,
                    FromName = message.From?.DisplayName,
                    ToEmail = string.Join(";", message.To.Select(a => a.Address)),
                    CcEmail = string.Join(";", message.CC.Select(a => a.Address)),
                    SubjectLine = message.Subject
                };
                result.Key.Add(new Enquiry() { RawId = id, RawEnquiry = message.Body, EnquiryData = data.ToJson() });
                result.Value.Add(new MailboxMessage() { MailboxId = mailbox.Id, UId = id });
                m_References.Add(new Pair<string, string>(id, id));
            }

            return result;
        }

        /// <summary>
        /// Marks the e-mails made into issues as read on the mail server.
        /// </summary>
        public void UpdateMailboxEmails(EnquiryMailbox mailbox, List<string> messageIds)
        {
            m_Repository.MarkRead(mailbox, messageIds);
        }

        /// <summary>
        /// Each read e-mail's id and its mail server id.
        /// </summary>
        public List<Pair<string, string>> GetMessageReferences()
        {
            return m_References;
        }

        /// <summary>
        /// Ends the connection to the mail server; the stand-in's mail server is in memory and holds none.
        /// </summary>
        public void CloseConnection(EnquiryMailbox mailbox)
        {
        }
    }
}
