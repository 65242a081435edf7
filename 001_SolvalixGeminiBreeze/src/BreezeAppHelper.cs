/*
 * Gathers what is needed to send an email alert or reply for an issue. It loads the issue's first
 * enquiry, its mailbox and the enquiry's queue, using empty objects when any is missing. These go
 * into a ProcessBag along with the optional comment, and the bag is turned into a template model.
 * It then picks an SMTP server (the mailbox's own, or one built from application config) and a
 * sender address, and returns everything together in a BreezeReplyData.
 */
using Solvalix.Gemini.Commons.System;
using Solvalix.Gemini.Infrastructure.Helpers;
using Solvalix.Gemini.Mailer;
using Solvalix.Gemini.Commons;
using Solvalix.Gemini.Commons.Breeze;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Contracts.Business;
using Solvalix.Gemini.Commons.Constants;
using Solvalix.Foundation.Commons.Extensions;

namespace Solvalix.Gemini.Breeze
{
    public class BreezeAppHelper
    {
        /// <summary>
        /// Never leaves Enquiry, mailbox or queue null, so callers can read their properties
        /// without checking. Only the SMTP server lookup result is passed back unchecked.
        /// </summary>
        public static BreezeReplyData GetAlertData(IGeminiContext geminiContext, UserContext userContext, IssueDto issue, AlertsTemplateHelper alerts, IssueCommentDto comment = null)
        {
            var enquiries = geminiContext.Enquiries.GetByIssueId(issue.Entity.Id);
            var enquiry = new Enquiry();

            if (enquiries != null && enquiries.Count > 0)
            {
                // Only the first enquiry linked to the issue is used; any others are ignored.
                enquiry = enquiries[0];
            }

            var mailbox = new EnquiryMailbox();

            // A null MailboxId gives 0 from GetValueOrDefault, so both null and zero skip the
            // lookup.
            if (issue.Entity.MailboxId.GetValueOrDefault() != 0)
            {
                mailbox = geminiContext.EnquiryMailboxes.Get(issue.Entity.MailboxId.Value);
            }

            // Covers a lookup that returns nothing, so the property reads below on mailbox do not
            // throw.
            if (mailbox == null)
            {
                mailbox = new EnquiryMailbox();
            }

            var queue = new EnquiryQueue();

            // When the issue has no enquiry, enquiry is a fresh Enquiry whose QueueId is
            // presumably unset, so this lookup is skipped and the empty queue is kept.
            if (enquiry.QueueId.GetValueOrDefault() != 0)
            {
                queue = geminiContext.EnquiryQueues.Get(enquiry.QueueId.Value);
            }

            if (queue == null)
            {
                queue = new EnquiryQueue();
            }

            var bag = new ProcessBag()
            { 
                Comment = comment,  
                Issue = issue , 
                Enquiry = enquiry, 
                EnquiryMailbox = mailbox, 
                EnquiryQueue = queue,
                Message = new System.Collections.Generic.List<string>()
            };

            var breezeHelper = new BreezeHelper(userContext.Url);

            var model = breezeHelper.GetAlertTypeBreezeTemplateModel(bag);

            EnquirySmtpServer smtpServer;
            string from;
            string fromDisplayName;
            // Becomes true only once the enquiry data parses to a non-null object.
            var hasFrom = false;

            if (mailbox.SmtpServerId.GetValueOrDefault() != 0)
            {
                smtpServer = geminiContext.EnquirySmtpServers.Get(mailbox.SmtpServerId.Value);
            }
            else
            {
                // With no mailbox SMTP server, one is built from global config. The config
                // password is stored encrypted, or as an empty string when none is set.
                smtpServer = new EnquirySmtpServer()
                {
                    AuthMode = BreezeHelper.GetAuthMode(GeminiApp.Config.SMTPAuthenticationMode),
                    EncodingType = BreezeHelper.GetEncoding(GeminiApp.Config.SMTPEncodingType),
                    PopBeforeSmtp = GeminiApp.Config.SMTPPOPBeforeSMTP.ToBool(),
                    Server = GeminiApp.Config.SMTPServer,
                    ServerPort = GeminiApp.Config.SMTPServerPort.ToInt(),
                    SslMode = BreezeHelper.GetSSLMode(GeminiApp.Config.SMTPSSLMode),
                    Username = GeminiApp.Config.SMTPAuthenticationUsername,
                    UseSsl = GeminiApp.Config.SMTPUseSSL.ToBool(),
                    Password = GeminiApp.Config.SMTPAuthenticationPassword.HasValue() ? SecretsHelper.Encrypt(GeminiApp.Config.SMTPAuthenticationPassword, SecretsHelper.EncryptionKey) : string.Empty,
                    ClientId = GeminiApp.Config.SmtpOAuthClientId,
                    ClientSecret = GeminiApp.Config.SmtpOAuthClientSecret,
                    TokenStore = GeminiApp.Config.SmtpTokenStore,
                    OAuthProvider = GeminiApp.Config.SmtpOAuthProvider,
                    Scopes = GeminiApp.Config.SmtpOAuthScopes,
                    TenantId = GeminiApp.Config.SmtpOAuthTenantId
                };
            }

            try
            {
                // An enquiry with no parsable data falls back to the configured sender here, or in
                // the catch below if parsing throws.
                var enquiryData = bag.Enquiry.EnquiryData.FromJson<EmailEnquiryData>();
                if (enquiryData == null)
                {
                    from = GeminiApp.Config.SMTPFromEmailAddress;
                    fromDisplayName = GeminiApp.Config.SMTPFromDisplayName;
                }
                else
                {
                    hasFrom = true;

                    if (mailbox != null && mailbox.EmailAddress.HasValue())
                    {
                        from = mailbox.EmailAddress;
                    }
                    else
                    {
                        from = enquiryData.ToEmail.IndexOf(";") > -1 ? enquiryData.ToEmail.Split(';')[0] : enquiryData.ToEmail;
                    }

                    fromDisplayName = "";
                }
            }
            catch
            {
                // Any exception in this block falls back to config. If it is thrown after hasFrom
                // was set, for example because ToEmail is null, hasFrom stays true.
                from = GeminiApp.Config.SMTPFromEmailAddress;
                fromDisplayName = GeminiApp.Config.SMTPFromDisplayName;
            }

            return new BreezeReplyData()
            {
                From = from,
                FromDisplayName = fromDisplayName,
                SmtpServer = smtpServer,
                Model = model,
                Mailbox = mailbox,
                Queue = queue,
                Alerts = alerts,
                Bag = bag,
                HasFrom = hasFrom
            };
        }

        /// <summary>
        /// Carries the sender, SMTP settings, lookups and template model from GetAlertData to the
        /// code that sends the mail.
        /// </summary>
        public class BreezeReplyData
        {
            public string From { get; set; }
            public string FromDisplayName { get; set; }
            public EnquirySmtpServer SmtpServer { get; set; }
            public EnquiryQueue Queue { get; set; }
            public EnquiryMailbox Mailbox { get; set; }
            public AlertTypeBreezeTemplateModel Model { get; set; }
            public AlertsTemplateHelper Alerts { get; set; }
            public ProcessBag Bag { get; set; }
            /// <summary>
            /// True when the sender address came from the enquiry or its mailbox rather than from
            /// config.
            /// </summary>
            public bool HasFrom { get; set; }
        }
    }
}
