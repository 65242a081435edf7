// Stands in for the Gemini host's API: Solvalix.Gemini.Mailer (e-mail templates and sending). The stand-in sends
// nothing out: each message it is asked to send is checked, built and recorded in MailOutbox.Sent.
namespace Solvalix.Gemini.Mailer
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Linq;
    using global::System.Net.Mail;
    using global::System.Text;
    using Solvalix.Foundation.Commons.Extensions;
    using Solvalix.Foundation.Web.Mvc.Razor;
    using Solvalix.Gemini.Commons.Breeze;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Breeze;

    /// <summary>
    /// The messages the host has sent.
    /// </summary>
    public static partial class MailOutbox
    {
        public static List<MailMessage> Sent { get; } = new List<MailMessage>();

        /// <summary>
        /// Builds the message (addresses separated by ';' or ','), and records it; false with the
        /// reason when the sender or every recipient is missing or an address is not valid.
        /// </summary>
        internal static bool Send(string subject, string body, string from, string fromName, string to, string toName, string cc, string bcc, bool isHtml, out string error, List<IssueAttachment> attachments)
        {
            error = string.Empty;
            try
            {
                var message = new MailMessage() { From = new MailAddress(from, fromName), Subject = subject, Body = body, IsBodyHtml = isHtml };
                AddAddresses(message.To, to, toName);
                AddAddresses(message.CC, cc, null);
                AddAddresses(message.Bcc, bcc, null);

                if (message.To.Count + message.CC.Count + message.Bcc.Count == 0)
                {
                    error = "The message has no recipients.";
                    return false;
                }

                foreach (var attachment in attachments ?? new List<IssueAttachment>())
                {
                    var content = new MemoryStream(attachment.Content ?? new byte[0]);
                    message.Attachments.Add(attachment.ContentType.HasValue() ? new Attachment(content, attachment.Name, attachment.ContentType) : new Attachment(content, attachment.Name));
                }

                lock (Sent)
                {
                    Sent.Add(message);
                }

                return true;
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
            {
                error = ex.Message;
                return false;
            }
        }

        private static void AddAddresses(MailAddressCollection addresses, string list, string name)
        {
            var items = (list ?? string.Empty).Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).Where(a => a.Length > 0).ToList();

            foreach (var item in items)
            {
                addresses.Add(items.Count == 1 && name.HasValue() ? new MailAddress(item, name) : new MailAddress(item));
            }
        }
    }

    /// <summary>
    /// The base of the models e-mail templates are rendered with.
    /// </summary>
    public partial class AlertTypeBaseTemplateModel
    {
    }

    /// <summary>
    /// The model of Breeze's e-mail templates: the issue, who it came from, who replies, and the enquiry.
    /// </summary>
    public partial class AlertTypeBreezeTemplateModel : AlertTypeBaseTemplateModel
    {
        public IssueDto TheItem { get; set; }
        public string OriginatorEmail { get; set; }
        public string OriginatorName { get; set; }
        public UserDto Sender { get; set; }
        public ProcessBag TheBag { get; set; }
    }

    /// <summary>
    /// The host's e-mail templates for a user and the active languages (the stand-in's templates
    /// are the same for every user and language).
    /// </summary>
    public partial class AlertsTemplateHelper
    {
        public AlertsTemplateHelper(List<AlertTemplate> templates, string url)
        {
            Templates = templates;
        }

        public AlertsTemplateHelper(List<AlertTemplate> templates, string url, List<LanguageDto> languages)
            : this(templates, url)
        {
        }

        public AlertsTemplateHelper(List<AlertTemplate> templates, string url, UserDto user, List<LanguageDto> languages)
            : this(templates, url)
        {
        }

        public List<AlertTemplate> Templates { get; }
    }

    /// <summary>
    /// Breeze's e-mails: template models, rendering, SMTP settings and sending.
    /// </summary>
    public partial class BreezeHelper
    {
        /// <summary>
        /// The helper for the host at the url (the stand-in's templates hold no links to it).
        /// </summary>
        public BreezeHelper(string url)
        {
        }

        /// <summary>
        /// The model for an enquiry's issue: the sender of the enquiry's e-mail, else the issue's originator.
        /// </summary>
        public AlertTypeBreezeTemplateModel GetAlertTypeBreezeTemplateModel(ProcessBag bag)
        {
            var model = GetAlertTypeBreezeTemplateModel(bag.Issue);
            model.TheBag = bag;

            var data = bag.Enquiry == null ? null : bag.Enquiry.EnquiryData.FromJson<EmailEnquiryData>();
            if (data != null && data.FromEmail.HasValue())
            {
                model.OriginatorEmail = data.FromEmail;
                model.OriginatorName = data.FromName;
            }

            return model;
        }

        /// <summary>
        /// The model for an issue: its originator data is an address or "name|address".
        /// </summary>
        public AlertTypeBreezeTemplateModel GetAlertTypeBreezeTemplateModel(IssueDto issue)
        {
            var model = new AlertTypeBreezeTemplateModel() { TheItem = issue };
            var originator = issue == null ? null : issue.Entity.OriginatorData;

            if (originator.HasValue())
            {
                var split = originator.LastIndexOf('|');
                model.OriginatorEmail = originator.Substring(split + 1);
                model.OriginatorName = split < 0 ? string.Empty : originator.Substring(0, split);
            }

            return model;
        }

        /// <summary>
        /// Renders the template's body, or with subject its subject line, with the model.
        /// </summary>
        public string GenerateHtml(AlertTemplate template, AlertTypeBaseTemplateModel model, bool subject = false)
        {
            return RazorCacheManager.Instance.Generate(null, subject ? "alert-subject" : "alert-body", subject ? template.Options.Subject : template.Content, model, null, false);
        }

        public static SmtpAuthenticationMode GetAuthMode(string value)
        {
            SmtpAuthenticationMode mode;

            return Enum.TryParse(value, true, out mode) ? mode : SmtpAuthenticationMode.None;
        }

        /// <summary>
        /// The text encoding of that name; UTF-8 when none or unknown.
        /// </summary>
        public static Encoding GetEncoding(string value)
        {
            try
            {
                return value.HasValue() ? Encoding.GetEncoding(value) : Encoding.UTF8;
            }
            catch (ArgumentException)
            {
                return Encoding.UTF8;
            }
        }

        public static SmtpSslMode GetSSLMode(string value)
        {
            SmtpSslMode mode;

            return Enum.TryParse(value, true, out mode) ? mode : SmtpSslMode.None;
        }

        /// <summary>
        /// Sends the e-mail through the SMTP server: recorded in MailOutbox.Sent; false with the reason
        /// when the sender or every recipient is missing or an address is not valid.
        /// </summary>
        public static bool Send(GeminiConfiguration config, EnquirySmtpServer server, IEnquirySmtpServerRepository repository, string subject, string html, string from, string fromName,
            string to, string toName, string cc, string bcc, bool isHtml, out string error, List<IssueAttachment> attachments)
        {
            return MailOutbox.Send(subject, html, from, fromName, to, toName, cc, bcc, isHtml, out error, attachments);
        }
    }
}

namespace Solvalix.Gemini.Mailer.Helpers
{
    using global::System.Collections.Generic;
    using Solvalix.Gemini.Commons.Entity;

    /// <summary>
    /// The host's own e-mails, from its configured sender.
    /// </summary>
    public static partial class EmailHelper
    {
        public static bool Send(GeminiConfiguration config, string subject, string body, string toEmail, string toName, bool isHtml, out string error, List<IssueAttachment> attachments)
        {
            return MailOutbox.Send(subject, body, config.SMTPFromEmailAddress, config.SMTPFromDisplayName, toEmail, toName, null, null, isHtml, out error, attachments);
        }
    }
}
