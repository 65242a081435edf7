/*
 * Serves the Web API that lets a user answer an issue by email: it lists and renders canned
 * responses, works out default reply addresses, and posts the reply. Each action first loads the
 * issue and answers Not Found when it is missing or the caller cannot see it. GetReplyOptions
 * builds To, Cc and the list of sender addresses from several sources: the issue's originator
 * data, the reporter, the latest stored email enquiry, the mailbox alert data, and the sender list
 * kept in the global widget store. The client sends these back to PostReply. PostReply first saves
 * the reply as a comment, then checks the chosen sender with FindConfiguredSender, picks a Breeze
 * template and sends the mail. If the sender is rejected, no template is found or sending fails,
 * it deletes that comment again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web.Http;
using System.Web.Mvc;
using HttpGetAttribute = System.Web.Http.HttpGetAttribute;
using HttpPostAttribute = System.Web.Http.HttpPostAttribute;
using Solvalix.Foundation.Commons.Entity;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Commons;
using Solvalix.Gemini.Commons.Breeze;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Dto.System;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Commons.Helpers;
using Solvalix.Gemini.Commons.Integrations;
using Solvalix.Gemini.Commons.Meta;
using Solvalix.Gemini.Commons.Permissions;
using Solvalix.Gemini.Commons.Validations;
using Solvalix.Gemini.Exceptions;
using Solvalix.Gemini.Extensions;
using Solvalix.Gemini.Extensions.Models.Grid;
using Solvalix.Gemini.Infrastructure;
using Solvalix.Gemini.Infrastructure.Api;
using Solvalix.Gemini.Infrastructure.Extensions;
using Solvalix.Gemini.Infrastructure.Helpers;
using Solvalix.Gemini.Infrastructure.ViewModel;
using Solvalix.Gemini.Models;
using Solvalix.Gemini.Models.Issue;
using Solvalix.Gemini.Models.Reports;
using Solvalix.Gemini.Mailer;
using Unity;

namespace Solvalix.Gemini.Breeze
{
    public class BreezeApiController : BaseApiController
    {
        [AuthorizeApi]
        [HttpGet]
        public List<TemplatedContentResponseDto> GetCannedResponses(int issueId)
        {
            var issue = IssueManager.Get(issueId);
            // A missing issue and one the caller may not see both give the same Not Found answer.
            if (issue == null || !PermissionsManager.CanSeeItem(issue.Project, issue))
                NotifyNotFound("Not Found");

            // The list is keyed by the issue's project, so every issue in one project offers the
            // same responses.
            return new Infrastructure.Managers.TemplatedContentManager(IssueManager).GetByProject(issue.Entity.ProjectId);
        }

        [HttpGet]
        [AuthorizeApi]
        public string GetCannedResponse(int issueId, int responseId)
        {
            var issue = IssueManager.Get(issueId);
            if (issue == null || !PermissionsManager.CanSeeItem(issue.Project, issue))
                NotifyNotFound("Not Found");

            var response = new Infrastructure.Managers.TemplatedContentManager(IssueManager).Get(responseId);
            if (response == null)
                NotifyNotFound("Not Found");

            // The response is rendered against this issue, its email enquiries and the current
            // user, and the result is returned as plain text.
            return BreezeController.GetCannedResponse(UserManager, GeminiContext.Enquiries, issue, CurrentUser, response);
        }

        [AuthorizeApi]
        [HttpGet]
        public EmailReplyOptions GetReplyOptions(int issueId)
        {
            var issue = IssueManager.Get(issueId);
            // Seeing the issue is not enough: a custom write permission identified by a fixed key
            // is also required, and lacking it yields Forbidden instead of Not Found.
            if (issue == null || !PermissionsManager.CanSeeItem(issue.Project, issue))
                NotifyNotFound("Not Found");
            else if (!PermissionsManager.CanSeeCustom(ItemAction.Write, "BCADBC94-44C0-4116-8008-5A57F26E6573", issue.Project, issue))
                NotifyForbidden("Forbidden");

            var result = new EmailReplyOptions();

            var model = new BreezeModel() { IssueId = issueId, Item = issue };

            var to = model.Item.Entity.OriginatorData ?? string.Empty;
            var toName = string.Empty;

            // OriginatorData is read as pipe-separated text whose last part is the address. For
            // example, "Name|Addr" gives to "Addr" and toName "Name". A trailing pipe, as in
            // "Name|", gives an empty address and the name "Name".
            if (to.Contains("|"))
            {
                var toParts = to.Split('|');

                if (toParts.Length > 1)
                {
                    var lastPart = toParts.Last();
                    var firstParts = lastPart.Length > 0 ? to.Replace(lastPart, "").TrimEnd('|') : to.TrimEnd('|');
                    to = lastPart;
                    toName = firstParts;
                }
            }

            var templateHelper = new AlertsTemplateHelper(GeminiApp.Container.Resolve<Gemini.Contracts.Business.IAlertTemplates>().GetAll(), 
                UserContext.Url, new Infrastructure.Managers.LanguageManager(IssueManager).GetActive());

            // No comment exists yet, so null is passed; the returned data supplies the Mailbox and
            // From values used below.
            var breezeData = BreezeAppHelper.GetAlertData(GeminiContext, UserContext, issue, templateHelper, null);

            // An empty string, not null, is stored so the later HasValue and Replace calls on
            // MailboxReceived work.
            if (breezeData != null && breezeData.Mailbox != null && breezeData.Mailbox.EmailAddress.HasValue())
                model.MailboxReceived = breezeData.Mailbox.EmailAddress;
            else
                model.MailboxReceived = string.Empty;

            // The reporter's address and name are used only when the originator data gave neither
            // of them.
            if (to.IsEmpty() && toName.IsEmpty())
            {
                var user = UserManager.Get(issue.Entity.ReportedBy);

                if (user != null)
                {
                    to = user.Entity.Email;
                    toName = user.Entity.Fullname;
                }
            }

            model.ToEmail = to;
            model.ToName = toName;
            model.CCEmail = string.Empty;

            var emailEnquiries = GeminiContext.Enquiries.GetByIssueId(issue.Id);

            if (emailEnquiries.Count > 0)
            {
                // The enquiries are sorted by ascending Created time, so the last element is the
                // most recent enquiry.
                emailEnquiries.Sort((x,y) => { return x.Created.CompareTo(y.Created); });

                var lastEnquiry = emailEnquiries[emailEnquiries.Count - 1];
                var data = lastEnquiry.EnquiryData.FromJson<EmailEnquiryData>();

                // When the latest enquiry came from an address not already inside To, the reply
                // goes to that sender and the earlier To moves into Cc, unless Cc already holds
                // it. For example, To "A", FromEmail "B" and CcEmail "C" become To "B" and Cc
                // "A;C". The match is a substring test.
                if (StringExtensions.HasValue(data.FromEmail) && data.FromEmail.IndexOf(model.ToEmail, StringComparison.InvariantCultureIgnoreCase) == -1)
                {
                    model.ToEmail = data.FromEmail;
                    model.ToName = data.FromName;

                    if (data.CcEmail == null)
                        data.CcEmail = string.Empty;

                    model.CCEmail = data.CcEmail.IndexOf(to, StringComparison.InvariantCultureIgnoreCase) == -1 ? to + ';' + data.CcEmail : data.CcEmail;
                }
                else
                {
                    model.CCEmail = data.CcEmail ?? string.Empty;
                }

                // Other recipients of a multi-address enquiry are added to To, with the receiving
                // mailbox removed. For example, To "B", enquiry To "B;M;D" and mailbox "M" give
                // extra ";;D", then "B;;;D", which collapses to "B;D".
                if (data.ToEmail.HasValue() && data.ToEmail.IndexOf(";") > -1)
                {
                    var extra = data.ToEmail.Replace(model.ToEmail, "");

                    if (model.MailboxReceived.HasValue())
                    {
                        extra = extra.Replace(model.MailboxReceived, "");

                        if (model.ToEmail.HasValue())
                        {
                            model.ToEmail = model.ToEmail.Replace(model.MailboxReceived, "");
                        }
                    }

                    model.ToEmail = (model.ToEmail + ';' + extra).Replace(";;;", ";").Replace(";;", ";").TrimEnd(';');
                }

                model.CCEmail = model.CCEmail.TrimEnd(';');
            }

            // Drops the mailbox's own sending address from Cc, ignoring case, and then tidies the
            // separators left behind.
            if (breezeData.From.HasValue() && model.CCEmail.Contains(breezeData.From, StringComparison.InvariantCultureIgnoreCase))
            {
                model.CCEmail = model.CCEmail.ReplaceIgnoreCase(breezeData.From, "").Replace(";;", ";");
                model.CCEmail = model.CCEmail.TrimStart(';');
                model.CCEmail = model.CCEmail.TrimEnd(';');
            }

            List<BreezeReplyOptions.BreezeEmailProjects> enabledEmails = new List<BreezeReplyOptions.BreezeEmailProjects>();

            // Sender entries come from the global widget store under a fixed key. Only active
            // entries are kept, and only those for this project, where an empty project list means
            // every project. The kept entries are sorted by address.
            var instanceResult = GeminiContext.GlobalConfigurationWidgetStore.Get<BreezeReplyOptions>("4192EAA7-9D09-4E36-97C3-64FCE039EDB4");

            if (instanceResult != null && instanceResult.Value != null)
            {
                enabledEmails = instanceResult.Value.Emails.FindAll(e => e.Active);
                enabledEmails = enabledEmails.FindAll(e => e.Projects.Count == 0 || e.Projects.Contains(issue.Entity.ProjectId));
                enabledEmails.Sort((x, y) => { return x.Email.CompareTo(y.Email); });
            }

            BreezeReplyOptions.BreezeEmailProjects existingEmail = enabledEmails.Find(e => string.Compare(e.Email, breezeData.From, StringComparison.InvariantCultureIgnoreCase) == 0);

            // When the mailbox's From address is not a configured sender, a "Name <address>" entry
            // for it is placed first. When it is configured, that address is removed from To and
            // Cc instead.
            if (existingEmail == null)
            {
                enabledEmails.Insert(0, new BreezeReplyOptions.BreezeEmailProjects { Active = true, Email = string.Format("{0} <{1}>", breezeData.Mailbox.Name, breezeData.From) });
            }
            else if (existingEmail.Email.HasValue())
            {
                if (model.ToEmail.HasValue() && model.ToEmail.Contains(existingEmail.Email, StringComparison.InvariantCultureIgnoreCase))
                {
                    model.ToEmail = model.ToEmail.Replace(existingEmail.Email, "").Replace(";;", ";").TrimStart(';');
                    model.ToEmail = model.ToEmail.TrimEnd(';');
                }

                if (model.CCEmail.HasValue() && model.CCEmail.Contains(existingEmail.Email, StringComparison.InvariantCultureIgnoreCase))
                {
                    model.CCEmail = model.CCEmail.Replace(existingEmail.Email, "").Replace(";;", ";").TrimStart(';');
                    model.CCEmail = model.CCEmail.TrimEnd(';');
                }
            }

            // The "{current-user}" placeholder becomes the signed-in user's address. If that
            // address already has its own entry, the placeholder is removed so the address is not
            // listed twice.
            var currentUser = enabledEmails.Find(e => string.Compare(e.Email, "{current-user}", StringComparison.InvariantCultureIgnoreCase) == 0);
            if (currentUser != null)
            {
                var existingInvalid = enabledEmails.Find(e => string.Compare(e.Email, UserContext.User.Entity.Email, StringComparison.InvariantCultureIgnoreCase) == 0);

                if (existingInvalid == null)
                    currentUser.Email = UserContext.User.Entity.Email;
                else
                    enabledEmails.Remove(currentUser);
            }

            foreach (var email in enabledEmails)
            {
                // These entries are shown as "Fullname <address>"; PostReply later cuts the
                // address back out from between the angle brackets.
                if (email.UseUserFullname)
                    email.Email = string.Format("{0} <{1}>", UserContext.User.Fullname, email.Email);
            }

            // If no configured entry matched the sending address, the entry matching the receiving
            // mailbox is preselected instead, if there is one.
            if (existingEmail == null && model.MailboxReceived.HasValue())
                existingEmail = enabledEmails.Find(e => string.Compare(e.Email, model.MailboxReceived, StringComparison.InvariantCultureIgnoreCase) == 0);

            result.To = model.ToEmail;
            result.ToName = model.ToName;
            result.Bcc = string.Empty;
            result.Cc = model.CCEmail;

            result.From = enabledEmails;
            // FromSelected holds the entry Id, or 0 when nothing matched; PostReply looks the
            // entry up by this Id.
            result.FromSelected = existingEmail == null ? 0 : existingEmail.Id;

            return result;
        }

        [HttpPost]
        [AuthorizeApi]
        public string PostReply(int issueId, EmailReplyOptions reply)
        {
            var issue = IssueManager.Get(issueId);

            if (issue == null || !PermissionsManager.CanSeeItem(issue.Project, issue))
                NotifyNotFound("Not Found");
            else if (!PermissionsManager.CanSeeCustom(ItemAction.Write, "BCADBC94-44C0-4116-8008-5A57F26E6573", issue.Project, issue)
                || !PermissionsManager.CanDoAction(UserAction.Write, ItemAttributeVisibility.IssueComment, issue.Project, issue))
                NotifyForbidden("Forbidden");

            // The comment is created before anything is sent, so its result can feed the alert
            // data; every failure path below deletes it again.
            var comment = new IssueComment();
            comment.IssueId = issueId;
            comment.ProjectId = issue.Entity.ProjectId;
            comment.Comment = reply.Reply;
            comment.UserId = CurrentUser.Entity.Id;
            comment.Fullname = CurrentUser.Entity.Fullname;

            List<IssueAttachment> originalAttachments = null;

            if (reply.Attachments != null && reply.Attachments.Count > 0)
            {
                comment.Attachments = new List<IssueAttachment>();

                // Attachments without a name are skipped. The list is still created when every
                // attachment is skipped, and it is passed on to Send unchanged.
                for (int i = 0; i < reply.Attachments.Count; i++)
                {
                    var att = new IssueAttachment();
                    att.IssueId = issueId;
                    att.ProjectId = issue.Entity.ProjectId;
                    att.Name = reply.Attachments[i].Name;

                    if (att.Name.IsEmpty())
                        continue;

                    att.ContentLength = reply.Attachments[i].ContentLength;
                    att.ContentType = reply.Attachments[i].ContentType;
                    att.Content = reply.Attachments[i].Content;

                    comment.Attachments.Add(att);
                }

                originalAttachments = comment.Attachments;
            }

            comment.OriginatorType = IssueOriginatorType.Email;

            var result = IssueManager.IssueCommentCreate(comment);

            // The issue is taken out of the cache and reloaded so that the alert data includes the
            // comment just created.
            IssueManager.RemoveFromCache(issueId);
            issue = IssueManager.Get(issueId);

            var alertsTemplateHelper = new AlertsTemplateHelper(GeminiApp.Container.Resolve<Gemini.Contracts.Business.IAlertTemplates>().GetAll(),
                UserContext.Url, UserContext.User, new Infrastructure.Managers.LanguageManager(IssueManager).GetActive());

            var breezeData = BreezeAppHelper.GetAlertData(GeminiContext, UserContext, issue, alertsTemplateHelper, result);

            // An Id that matches no entry falls back to the first sender entry.
            var id = reply.From.FindIndex(f => f.Id == reply.FromSelected);

            if (id == -1)
                id = 0;

            var mailboxFrom = breezeData.From;

            // Keeps only the text after '<' and drops a trailing '>', so "Name <addr>" becomes
            // "addr". Without a '<', IndexOf returns -1, the substring starts at 0, and the whole
            // string is kept.
            breezeData.From = reply.From[id].Email.Substring(reply.From[id].Email.IndexOf('<') + 1).TrimEnd('>');

            // The sender is accepted if it equals the mailbox's own address or matches a
            // configured sender for this project; otherwise the new comment is deleted and
            // Forbidden is returned.
            if (string.Compare(mailboxFrom, breezeData.From, StringComparison.InvariantCultureIgnoreCase) != 0
                && FindConfiguredSender(issue.Entity.ProjectId, breezeData.From) == null)
            {
                IssueManager.IssueCommentDelete(result.Entity.Id);

                NotifyForbidden("Forbidden");
            }
            breezeData.FromDisplayName = reply.From[id].UseUserFullname ? CurrentUser.Fullname : breezeData.From;

            var breeze = new BreezeHelper(UserContext.Url);

            // A Breeze template tied to this project is preferred; if none exists, one with no
            // associated projects is used.
            var template = breezeData.Alerts.Templates.Find(a => a.AlertType == AlertTemplateType.Breeze && a.GetAssociatedProjects().Contains(issue.Entity.ProjectId));
            if (template == null)
                template = breezeData.Alerts.Templates.Find(a => a.AlertType == AlertTemplateType.Breeze && a.GetAssociatedProjects().Count == 0);

            if (template == null)
            {
                IssueManager.IssueCommentDelete(result.Entity.Id);

                NotifyError(new Exception("Cannot send email"));
            }

            var templateModel = breeze.GetAlertTypeBreezeTemplateModel(breezeData.Bag);
            templateModel.Sender = UserContext.User;

            var data = new EmailEnquiryData();
            data.BccEmail = reply.Bcc;
            data.CcEmail = reply.Cc;
            data.FromEmail = breezeData.From;
            data.FromName = breezeData.FromDisplayName;
            // The subject comes from the template when it defines one; otherwise it is "[IssueKey]
            // - Title". The same expression is computed again for the Send call.
            data.SubjectLine = template.Options.Subject.HasValue() ? breeze.GenerateHtml(template, templateModel, true) : string.Format("[{0}] - {1}", issue.IssueKey, issue.Title);
            data.ToDisplayName = reply.ToName;
            data.ToEmail = reply.To;

            // The addresses and subject actually used are stored as JSON on the comment before
            // sending.
            result.Entity.OriginatorData = data.ToJson();

            IssueManager.GeminiContext.IssueComments.Update(result.Entity);

            string html = breeze.GenerateHtml(template, templateModel, false);

            string error;

            // Send reports failure by returning false, and in that case the comment saved above is
            // deleted.
            if (!BreezeHelper.Send(GeminiApp.Config, breezeData.SmtpServer, 
                GeminiApp.Container.Resolve<Gemini.Contracts.Breeze.IEnquirySmtpServerRepository>(), 
                template.Options.Subject.HasValue() ? breeze.GenerateHtml(template, templateModel, true) : string.Format("[{0}] - {1}", issue.IssueKey, issue.Title),
                                            html, breezeData.From, breezeData.FromDisplayName, reply.To, reply.ToName, reply.Cc, reply.Bcc, true, out error, originalAttachments))
            {
                IssueManager.IssueCommentDelete(result.Entity.Id);

                NotifyError(new Exception("Cannot send email"));
            }

            // The rendered HTML body is returned to the caller.
            return html;
        }

        /// <summary>
        /// Returns the active sender entry for the project whose address equals email, ignoring
        /// case. It also returns the "{current-user}" placeholder when email is the signed-in
        /// user's address. It returns null for an empty email or missing configuration.
        /// </summary>
        private BreezeReplyOptions.BreezeEmailProjects FindConfiguredSender(int projectId, string email)
        {
            if (email.IsEmpty())
                return null;

            var options = GeminiContext.GlobalConfigurationWidgetStore.Get<BreezeReplyOptions>("4192EAA7-9D09-4E36-97C3-64FCE039EDB4");

            if (options == null || options.Value == null || options.Value.Emails == null)
                return null;

            return options.Value.Emails.Find(e => e.Active
                && (e.Projects.Count == 0 || e.Projects.Contains(projectId))
                && (string.Compare(e.Email, email, StringComparison.InvariantCultureIgnoreCase) == 0
                    || (string.Compare(e.Email, "{current-user}", StringComparison.InvariantCultureIgnoreCase) == 0
                        && string.Compare(UserContext.User.Entity.Email, email, StringComparison.InvariantCultureIgnoreCase) == 0)));
        }
    }
}
