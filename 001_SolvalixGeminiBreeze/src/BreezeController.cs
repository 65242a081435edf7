/*
 * Serves the Breeze email-reply app: it shows an issue's reply widget, sends replies as email,
 * closes tickets from encrypted links and polls for new history. Show builds the widget's
 * recipients, sender choices and canned responses, and it narrows history to entries after the
 * LastResponded time saved in the issue's widget store. AddReply saves a comment, emails it,
 * stores the enquiry as JSON on the comment and stamps LastResponded, so later Show and
 * GetCannedResponse calls read that data to prefill recipients. CheckUpdates returns rendered
 * history since a tick value plus a fresh tick for the next poll. GetCannedResponse renders a
 * template against the same recipient rules that Show uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.UI;
using System.Web.SessionState;
using Solvalix.Foundation.Commons.Entity;
using Solvalix.Foundation.Commons.Enums;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini;
using Solvalix.Gemini.Commons;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Dto.System;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Commons.Permissions;
using Solvalix.Gemini.Commons.Breeze;
using Solvalix.Gemini.Commons.System;
using Solvalix.Gemini.Contracts.Breeze;
using Solvalix.Gemini.Contracts.Business;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure;
using Solvalix.Gemini.Infrastructure.Apps;
using Solvalix.Gemini.Infrastructure.Helpers;
using Solvalix.Gemini.Infrastructure.Managers;
using Solvalix.Gemini.Mailer;
using Solvalix.Gemini.Models;
using Solvalix.Foundation.Web.Mvc.Razor;
using Unity;

namespace Solvalix.Gemini.Breeze
{
    [AppGuid("4192EAA7-9D09-4E36-97C3-64FCE039EDB4")] [AppAuthor("Solvalix")] [AppKey("Breeze")] [AppDescription("Breeze")]
    [OutputCache(Duration = 0, NoStore = false, Location = OutputCacheLocation.None)]
    [AppControlGuid("BCADBC94-44C0-4116-8008-5A57F26E6573")] [AppName("Breeze")] [AppType(AppTypeEnum.Ticket)]
    [AppIcon("reply")] [SessionState(SessionStateBehavior.ReadOnly)]  [ValidateInput(false)]
    public class BreezeController : BaseAppController
    {
        /// <summary>
        /// Handles a link that closes a ticket. When final comments are allowed, a GET shows a
        /// confirmation page with a comment form, and a POST with comment text adds a closing
        /// comment. Either way the ticket is then moved to its template's closed status.
        /// </summary>
        [AppUrl("close-ticket/apply")]
        public ActionResult CloseIssue(string data, string commentsWysiwygContent)
        {
            try
            {
                // Any decryption failure returns the same "not found" view as a bad ID, so a
                // tampered link gets no further.
                data = SecretsHelper.Decrypt(data, SecretsHelper.EncryptionKey + "breeze_$");
            }
            catch
            {
                return View("CloseTicket.cshtml", new BreezeCloseTicketModel { Data = "Sorry, ticket not found" });
            }

            // The decrypted payload must hold a '+' separator, and the issue ID is read from the
            // second segment.
            if (!data.Contains('+'))
            {
                return View("CloseTicket.cshtml", new BreezeCloseTicketModel { Data = "Sorry, ticket not found" });
            }

            var items = data.Split('+');

            // ToInt yields 0 for text that is not a number, which is treated below as no ticket.
            var issueId = items[1].ToInt();

            if (issueId == 0)
            {
                return View("CloseTicket.cshtml", new BreezeCloseTicketModel { Data = "Sorry, ticket not found" });
            }

            var issue = IssueManager.Get(issueId);

            if (issue == null)
            {
                return View("CloseTicket.cshtml", new BreezeCloseTicketModel { Data = "Sorry, ticket not found" });
            }

            // Only the first stored options record is used. With none, a default instance stands
            // in so the property reads below still work.
            var closeOptions = GeminiContext.BreezeCloseTicketOptionsBusiness.GetAll().FirstOrDefault();

            if (closeOptions == null)
            {
                closeOptions = new BreezeCloseTicketOptions();
            }

            var breezeHelper = new BreezeHelper(UserContext.Url);

            // A GET counts as the comment-form request only when final comments are enabled.
            // Otherwise a GET goes straight to closing.
            var isGet = closeOptions.AllowFinalComment && "GET".Equals(Request.HttpMethod, StringComparison.InvariantCultureIgnoreCase);

            // Confirmation text is shown for the form request or when final comments are off.
            // FinalCommentText is shown only after a non-GET request with final comments on.
            var htmlTemplate = new BreezeCloseTicketTemplate() { Content = isGet || !closeOptions.AllowFinalComment ? closeOptions.ConfirmationText : closeOptions.FinalCommentText };

            // A POST counts only if it carries non-empty comment content, so an empty submission
            // skips adding a comment but still closes the ticket.
            var isPost = !isGet && commentsWysiwygContent.HasValue() && "POST".Equals(Request.HttpMethod, StringComparison.InvariantCultureIgnoreCase);

            if (isPost)
            {
                // Guards against duplicate closing comments. A new one is allowed only if there is
                // no closing comment yet, or if the first update or non-closing app comment found
                // has a higher ID, meaning activity happened after the last close.
                var addAllowed = true;
                var closingComment = issue.Comments.Find(c => c.Entity.IsClosing);

                if (closingComment != null)
                {
                    // Find returns the first match in the list, so only that one comment's ID is
                    // compared with the closing comment's ID.
                    var otherComment = issue.Comments.Find(c => c.Entity.OriginatorType == IssueOriginatorType.Updates || (c.Entity.OriginatorType == IssueOriginatorType.App && !c.Entity.IsClosing));

                    if (otherComment == null || otherComment.Entity.Id < closingComment.Entity.Id)
                    {
                        addAllowed = false;
                    }
                }

                if (addAllowed)
                {
                    var comment = new IssueComment();
                    comment.IssueId = issueId;
                    comment.ProjectId = issue.Entity.ProjectId;
                    comment.Comment = commentsWysiwygContent;
                    comment.UserId = CurrentUser.Entity.Id;
                    comment.Fullname = CurrentUser.Entity.Fullname;
                    comment.OriginatorType = IssueOriginatorType.App;
                    comment.IsClosing = true;
                    IssueManager.IssueCommentCreate(comment);
                    // The cache is cleared before reloading so the returned issue includes the
                    // comment just created.
                    IssueManager.ClearCache();
                    issue = IssueManager.Get(issue.Id);
                }
            }

            // An issue that is already closed is left as is. The page still renders, so following
            // the link twice only shows the result again.
            if (!issue.IsClosed)
            {
                // TemplateClosedStatus maps a project template ID to its closed status ID. A
                // template with no entry cannot be closed from here.
                if (!closeOptions.TemplateClosedStatus.ContainsKey(issue.Project.TemplateId))
                {
                    return View("CloseTicket.cshtml", new BreezeCloseTicketModel { Data = "Sorry, cannot close ticket. Please try again." });
                }
                
                issue.Entity.StatusId = closeOptions.TemplateClosedStatus[issue.Project.TemplateId];
                issue = IssueManager.Update(issue);
            }

            var theItem = new BreezeCloseTicketTemplateModel() { TheItem = issue };
            
            // AddComment is true only for the form request, which tells the view to show the
            // comment box. Url posts back to the same encrypted link.
            var ct = new BreezeCloseTicketModel()
            {
                Data = breezeHelper.GenerateHtml(htmlTemplate, theItem),
                AddComment = isGet,
                Url = Request.Url.OriginalString.ToString(),
                CommentButtonText = closeOptions.CommentButtonText
            };

            return View("CloseTicket.cshtml", ct);
        }

        /// <summary>
        /// Posts a reply from the widget. It creates a public comment with any uploaded files,
        /// emails it to the chosen recipients, and returns re-rendered comment, history and nav
        /// partials as JSON. If sending fails, the comment is removed again.
        /// </summary>
        [AppUrl("addreply/{issueid}")]
        public ActionResult AddReply(int issueId)
        {
            // The permission check uses CurrentIssue, the issue from the request context, not the
            // issueId parameter.
            if (!UserContext.PermissionsManager.CanDoAction(UserAction.AddComments, ItemAttributeVisibility.PublicVisibility, CurrentIssue.Project, CurrentIssue))
            {
                return JsonError("No Permissions");
            }
            
            var comment = new IssueComment();
            var visibilitiesChanged = new List<Pair<string, string>>();
            
            comment.IssueId = issueId;
            comment.ProjectId = CurrentIssue.Entity.ProjectId;
            comment.Comment = Request.Form["breeze-comments-wysiwyg-content"];
            comment.UserId = CurrentUser.Entity.Id;
            comment.Fullname = CurrentUser.Entity.Fullname;

            if (!comment.IsValidForCreate())
            {
                return JsonError(ResourceKeys.MissingData);
            }

            // Visibility "-1" and any value that parses to 0 both fall back to 1. For example
            // "abc" becomes ToInt 0 and then visibility 1.
            if (Request.Form["breeze-visibility"] == "-1")
            {
                comment.Visibility = 1;
            }
            else
            {
                var value = Request.Form["breeze-visibility"].ToInt();
                if (value != 0)
                {
                    comment.Visibility = value;
                }
                else
                {
                    comment.Visibility = 1;
                }
            }

            List<IssueAttachment> attachments = null;

            // Handle file attachments
            if (Request.Files != null && Request.Files.Count > 0)
            {
                comment.Attachments = new List<IssueAttachment>();

                for (var fileCount = 0; fileCount < Request.Files.Count; fileCount++)
                {
                    var attachment = new IssueAttachment();

                    attachment.IssueId = issueId;
                    attachment.ProjectId = CurrentIssue.Entity.ProjectId;
                    attachment.Name = Request.Files[fileCount].FileName;
                    
                    if (!attachment.Name.IsEmpty())
                    {
                        attachment.ContentLength = (int)Request.Files[fileCount].InputStream.Length;
                        attachment.ContentType = Request.Files[fileCount].ContentType;

                        var data = new byte[attachment.ContentLength];
                        Request.Files[fileCount].InputStream.Read(data, 0, attachment.ContentLength);
                        attachment.Content = data;

                        comment.Attachments.Add(attachment);
                    }
                }

                // Kept separately so the same list can be passed to the mail sender and attached
                // to the returned comment DTO after the comment is re-saved.
                attachments = comment.Attachments;
            }

            // The transaction covers only creating the comment and reloading the issue. The email
            // is sent after commit, so a send failure has to delete the comment explicitly.
            BeginTransaction();

            comment.OriginatorType = IssueOriginatorType.Updates;

            var issueComment = IssueManager.IssueCommentCreate(comment);

            // The issue is reloaded so CurrentIssue and the view model include the new comment.
            UserContext.Issue = IssueManager.Get(CurrentIssue.Id);

            var issueModel = new ViewIssueModel(CurrentIssue);

            issueModel.Groups = new SelectList(GroupsHelper.GetUserSelectableGroups(CurrentUser), "Key", "Value", 1);
            
            CommitTransaction();

            try
            {
                var languageManager = new LanguageManager(IssueManager);

                var breezeData = BreezeAppHelper.GetAlertData(GeminiContext, UserContext, CurrentIssue, new AlertsTemplateHelper(GeminiApp.Container.Resolve<IAlertTemplates>().GetAll(), UserContext.Url, UserContext.User, languageManager.GetActive()), issueComment);

                var breezeHelper = new BreezeHelper(UserContext.Url);

                // A custom alert template tied to this issue's project wins. Otherwise the first
                // custom template with no project association is used.
                var alertTemplate = breezeData.Alerts.Templates.Find(a => a.AlertType == AlertTemplateType.Custom && a.GetAssociatedProjects().Contains(CurrentIssue.Entity.ProjectId));

                if (alertTemplate == null)
                {
                    alertTemplate = breezeData.Alerts.Templates.Find(a => a.AlertType == AlertTemplateType.Custom && a.GetAssociatedProjects().Count == 0);
                }

                var dataModel = breezeHelper.GetAlertTypeBreezeTemplateModel(breezeData.Bag);

                dataModel.Sender = UserContext.User;

                var data = breezeHelper.GenerateHtml(alertTemplate, dataModel);

                // "From" holds the ID of a configured reply address. A value of 0, which includes
                // a missing field, keeps the default sender and only sets the display name to the
                // enquiry mailbox name.
                var fromEmailProject = Request.Form["From"].ToInt();

                if (fromEmailProject != 0)
                {
                    var option = GeminiContext.GlobalConfigurationWidgetStore.Get<BreezeReplyOptions>("4192EAA7-9D09-4E36-97C3-64FCE039EDB4");

                    if (option != null && option.Value != null)
                    {
                        var found = option.Value.Emails.Find(e => e.Id == fromEmailProject);

                        if (found != null)
                        {
                            // "{current-user}" is a placeholder address that is replaced with the
                            // sending user's own email.
                            if (String.Compare(found.Email, "{current-user}", StringComparison.InvariantCultureIgnoreCase) == 0)
                            {
                                found.Email = CurrentUser.Entity.Email;
                            }

                            breezeData.From = found.Email;

                            if (found.UseUserFullname)
                            {
                                breezeData.FromDisplayName = CurrentUser.Fullname;
                            }
                        }
                    }
                }
                else
                {
                    breezeData.FromDisplayName = dataModel.TheBag.EnquiryMailbox.Name;
                }

                var error = string.Empty;

                // Ensure name only sent if to email hasnt been set in widget
                var toName = Request["breeze-to"] == Request["breeze-to-email"] ? Request["breeze-to-name"] : string.Empty;

                // The enquiry records the exact headers used, so later replies can prefill
                // recipients from the latest enquiry of an issue.
                var enquiry = new EmailEnquiryData
                {
                    BccEmail = Request["breeze-bcc"],
                    CcEmail = Request["breeze-cc"],
                    FromEmail = breezeData.From,
                    FromName = breezeData.FromDisplayName,
                    SubjectLine =
                        alertTemplate.Options.Subject.HasValue()
                            ? breezeHelper.GenerateHtml(alertTemplate, dataModel, true)
                            : string.Format("[{0}] - {1}", CurrentIssue.IssueKey, CurrentIssue.Title),
                    ToDisplayName = toName,
                    ToEmail = Request["breeze-to"]
                };

                // The originator data is written after creation through a direct update, and the
                // DTO is rebuilt from the stored entity.
                issueComment.Entity.OriginatorData = enquiry.ToJson();

                // Save the originator data
                var userUpdated = IssueManager.GeminiContext.IssueComments.Update(issueComment.Entity);

                issueComment = new IssueCommentDto(userUpdated);

                // attachmentssss

                if (attachments != null && attachments.Count > 0)
                {
                    // The attachments are put back on the updated entity and the rebuilt DTO so
                    // the returned markup shows them.
                    userUpdated.Attachments = attachments;

                    attachments.ForEach(a => issueComment.Attachments.Add(IssueManager.Convert(a)));
                }
                
                // The subject expression repeats the one stored in the enquiry, so the sent
                // subject matches the saved one.
                if (!BreezeHelper.Send(GeminiApp.Config, breezeData.SmtpServer, GeminiApp.Container.Resolve<IEnquirySmtpServerRepository>(), alertTemplate.Options.Subject.HasValue() ? breezeHelper.GenerateHtml(alertTemplate, dataModel, true) : string.Format("[{0}] - {1}", CurrentIssue.IssueKey, CurrentIssue.Title), data, breezeData.From, breezeData.FromDisplayName, Request["breeze-to"], toName, Request["breeze-cc"], Request["breeze-bcc"], true, out error, attachments))
                {
                    if (comment.IsExisting)
                    {
                        // The comment is removed only if creation gave it an identity, so a failed
                        // send leaves no reply that was never delivered.
                        IssueManager.IssueCommentDelete(comment.Id);
                    }

                    LogException(new Exception(error) { Source = "Breeze Reply" });

                    return JsonError("Could not send email");
                }
            }
            catch (Exception ex)
            {
                // Deleting may fail as well, and that error is swallowed so that the original
                // exception is the one logged.
                try
                {
                    IssueManager.IssueCommentDelete(comment.Id);
                }
                catch
                {
                }

                LogException(ex);

                return JsonError("Could not send email");
            }

            // The widget data is keyed by issue, app GUID and control GUID. It is created on first
            // reply for the issue.
            var issueData = GeminiContext.IssueWidgetStore.Get<BreezeData>(issueId, "4192EAA7-9D09-4E36-97C3-64FCE039EDB4", "BCADBC94-44C0-4116-8008-5A57F26E6573");

            if (issueData == null || issueData.Value == null)
            {
                issueData = new IssueWidgetData<BreezeData>();
                issueData.Value = new BreezeData();
                issueData.AppId = "4192EAA7-9D09-4E36-97C3-64FCE039EDB4";
                issueData.IssueId = issueId;
                issueData.ControlId = "BCADBC94-44C0-4116-8008-5A57F26E6573";
            }

            // LastResponded is stored in UTC. Show converts it to the user's zone before filtering
            // history against it.
            issueData.Value.LastResponded = DateTime.UtcNow;

            GeminiContext.IssueWidgetStore.Save(issueData);

            // strip out what was just added as fresh reply has been created
            issueModel.Issue.Comments.RemoveAll(c => c.Entity.Id == issueComment.Entity.Id);

            // insert our newly created item
            issueModel.Issue.Comments.Insert(0, issueComment);

            var model = IssueHelper.GetModel(CurrentIssue, Cache, UserContext, GeminiContext, IssueManager, MetaManager, this, issueModel);

            visibilitiesChanged.Add(new Pair<string, string>(ItemAttributeVisibility.PublicVisibility.ToString(), RenderPartialViewToString(this, "~/Views/Item/IssueComments.cshtml", model)));
            visibilitiesChanged.Add(new Pair<string, string>(ItemAttributeVisibility.PrivateVisibility.ToString(), RenderPartialViewToString(this, "~/Views/Item/IssueHistory.cshtml", model)));
            visibilitiesChanged.Add(new Pair<string, string>("ItemNav", RenderPartialViewToString(this, "~/Views/Item/ItemNav.cshtml", model)));

            var json = new { success = true, issueId = CurrentIssue.Id, visibilities = visibilitiesChanged }.ToJson().Replace("<", "\\u003c").Replace(">", "\\u003e").Replace("&", "\\u0026");

            return Content(json, "text/html");
        }

        /// <summary>
        /// Polling endpoint. It returns the rendered history since a tick value, excluding the
        /// current user's own changes, along with the count and the current UTC ticks for the next
        /// call.
        /// </summary>
        [AppUrl("checkupdates/{issueid}")]
        public ActionResult CheckUpdates(int issueId, long sinceWhenUtc)
        {
            // sinceWhenUtc is a DateTime tick count from a previous o3 value, converted into the
            // user's zone so it matches the history dates it is compared against.
            var sinceDate = new DateTime(sinceWhenUtc).ToLocal(UserContext.User.TimeZone);

            var full = IssueManager.Get(issueId);

            full.History = IssueManager.GetHistory(full);

            // Entries with no user ID are kept even when the current user's ID would match the
            // default of 0, because HasValue is also required.
            full.History.RemoveAll(h => h.Date < sinceDate || (h.Entity.UserId.GetValueOrDefault() == UserContext.User.Entity.Id && h.Entity.UserId.HasValue));

            var history = string.Empty;
            
            if (full.History.Count > 0)
            {
                var model = IssueHelper.GetModel(full, GeminiApp.Cache(), GeminiApp.UserContext(), GeminiApp.GeminiContext(), IssueManager, MetaManager, this, new ViewIssueModel());
                
                history = RenderPartialViewToString(this, "~/App_Data/apps/Breeze-4192EAA7-9D09-4E36-97C3-64FCE039EDB4/views/updates.cshtml", model);
            }

            // o3 is taken after the query, so the next poll asks from this moment onward.
            return JsonSuccess(new {o1 = history, o2 = full.History.Count, o3 = DateTime.UtcNow.Ticks });
        }

        /// <summary>
        /// Renders a canned response for an issue. It fills a Razor model with the poster, the
        /// issue, fixed-in version dates and a recipient, then generates the template text cached
        /// under "canned-" plus the response ID.
        /// </summary>
        public static string GetCannedResponse(UserManager userManager, IEnquiries enquiriesService, IssueDto issue, UserDto postingUser, TemplatedContentResponseDto responseDto)
        {
            var model = new CannedResponseRazorModel() { User = postingUser, TheItem = issue };

            if (issue.Entity.FixedInVersionId != null)
            {
                var versionManager = new VersionManager(userManager);

                var version = versionManager.Get(issue.Entity.FixedInVersionId.Value);

                if (version != null)
                {
                    model.VersionReleaseDate = version.Entity.ReleaseDate;
                    model.VersionStartDate = version.Entity.StartDate;
                }
            }

            // OriginatorData may hold "name|address". The part after the last '|' becomes ToEmail
            // and the rest becomes ToFullname. For example "N|E" gives ToEmail "E" and ToFullname
            // "N", while data with no '|' stays whole as ToEmail.
            model.ToEmail = issue.Entity.OriginatorData ?? string.Empty;
            model.ToFullname = string.Empty;

            if (model.ToEmail.Contains("|"))
            {
                var items = model.ToEmail.Split('|');
                if (items.Length > 1)
                {
                    var name = items.Last();
                    // When the last segment is empty, as in "N|", ToEmail becomes "" and
                    // ToFullname becomes "N".
                    var email = name.Length > 0 ? model.ToEmail.Replace(name, "").TrimEnd('|') : model.ToEmail.TrimEnd('|');
                    model.ToEmail = name;
                    model.ToFullname = email;
                }
            }

            // With no originator data, the issue's reporter is the recipient.
            if (model.ToEmail.IsEmpty() && model.ToFullname.IsEmpty())
            {
                var reporter = userManager.Get(issue.Entity.ReportedBy);

                if (reporter != null)
                {
                    model.ToEmail = reporter.Entity.Email;
                    model.ToFullname = reporter.Entity.Fullname;
                }
            }

            var enquiries = enquiriesService.GetByIssueId(issue.Id);

            if (enquiries.Count > 0)
            {
                // The list is sorted by creation time so the last element is the newest enquiry.
                enquiries.Sort((x, y) => x.Created.CompareTo(y.Created));

                var item = enquiries[enquiries.Count - 1];

                var data = item.EnquiryData.FromJson<EmailEnquiryData>();

                // The newest enquiry's sender replaces the recipient unless it already contains
                // ToEmail. An empty ToEmail matches at index 0 and is kept.
                if (data.FromEmail.HasValue() && data.FromEmail.IndexOf(model.ToEmail, StringComparison.InvariantCultureIgnoreCase) == -1)
                {
                    model.ToEmail = data.FromEmail;
                    model.ToFullname = data.FromName;
                }
            }

            return RazorCacheManager.Instance.Generate(null, "canned-" + responseDto.Id, responseDto.Entity.Response, model, null, false);
        }

        /// <summary>
        /// Model exposed to canned-response templates. ToFirstname and ToSurname are derived from
        /// ToFullname.
        /// </summary>
        public class CannedResponseRazorModel
        {
            public UserDto User
            {
                get;
                set;
            }

            public IssueDto TheItem
            {
                get;
                set;
            }

            public DateTime? VersionReleaseDate
            {
                get;
                set;
            }
            
            public DateTime? VersionStartDate
            {
                get;
                set;
            }

            public string ToEmail
            {
                get;
                set;
            }

            public string ToFullname
            {
                get;
                set;
            }

            public string ToFirstname
            {
                // A name with no space is returned whole. Otherwise the text before the first
                // space is returned, so "First Last" gives "First".
                get { return ToFullname.IsEmpty() || !ToFullname.Contains(' ') ? ToFullname : ToFullname.Split(' ')[0]; }
            }

            public string ToSurname
            {
                // Returns the second space-separated word, so "First Middle Last" gives "Middle".
                // A name with no space is returned whole.
                get { return ToFullname.IsEmpty() || !ToFullname.Contains(' ') ? ToFullname : ToFullname.Split(' ')[1]; }
            }

        }

        /// <summary>
        /// Builds the reply widget. It filters history to what is new since the last reply, lists
        /// canned responses, and works out To, CC and the selectable From addresses. The markup is
        /// replaced by a setup or licence message where needed.
        /// </summary>
        public override WidgetResult Show(IssueDto item)
        {
            var output = new WidgetResult();

            var history = item.History;

            var widgetData = GeminiContext.IssueWidgetStore.Get<BreezeData>(item.Entity.Id, "4192EAA7-9D09-4E36-97C3-64FCE039EDB4", "BCADBC94-44C0-4116-8008-5A57F26E6573");

            if (widgetData != null && widgetData.Value != null)
            {
                var lastResponded = widgetData.Value.LastResponded.ToLocal(UserContext.User.TimeZone);

                // After a reply, only history created after LastResponded is shown.
                history = history.FindAll(h => h.Entity.Created > lastResponded);
            }
            else
            {
                // With no reply yet, entries within 30 seconds of the item's creation are treated
                // as part of creating it and hidden.
                history = history.FindAll(h => (h.Entity.Created - item.Created).TotalSeconds > 30);
            }

            var manager = new IssueManager(Cache, UserContext, GeminiContext);

            foreach (var h in history)
            {
                manager.FormatAuditEntry(item, h);
            }

            var model = new BreezeModel() { History = history, IssueId = item.Id };

            model.CannedResponses = TemplatedContentManager.GetByProjectAndArea(item.Entity.ProjectId, new[] { ETemplateAssociatedAreas.Breeze }).Select(c => new Pair<int, string>(c.Id, c.Name)).ToList();

            if (CurrentUser.IsGlobalAdmin)
            {
                // ID -1 marks a "New" entry so global admins can create a canned response from the
                // list.
                model.CannedResponses.Add(new Pair<int, string>(-1, GetResource(ResourceKeys.New, Resourcing.App)));
            }

            // The groups list preselects the project's default comment visibility for this item
            // type.
            model.Groups = new SelectList(GroupsHelper.GetUserSelectableGroups(UserContext.User), "Key", "Value", new ProjectManager(Cache, UserContext, GeminiContext).GetDefaults(item.Project, item.Entity.TypeId).Values.CommentVisibility);

            model.Item = item;

            try
            {
                model.ShowVisibility = UserContext.PermissionsManager.CanSeeAttribute(ItemAction.None, ItemAttributeVisibility.BreezeVisibility, item.Project, item);
            }
            catch
            {
                // If the visibility check throws, the selector is shown anyway.
                model.ShowVisibility = true;
            }

            // The same "name|address" split as in GetCannedResponse. firstCc takes the last
            // segment and name takes the rest.
            var firstCc = model.Item.Entity.OriginatorData ?? string.Empty;
            var name = string.Empty;

            if (firstCc.Contains("|"))
            {
                var items = firstCc.Split('|');
                if (items.Length > 1)
                {
                    var tempName = items.Last();
                    var tempEmail = tempName.Length > 0 ? firstCc.Replace(tempName, "").TrimEnd('|') : firstCc.TrimEnd('|');
                    firstCc = tempName;
                    name = tempEmail;
                }
            }

            var helper = new AlertsTemplateHelper(GeminiApp.Container.Resolve<IAlertTemplates>().GetAll(), UserContext.Url);

            var breezeData = BreezeAppHelper.GetAlertData(GeminiContext, UserContext, item, helper);

            if (breezeData != null && breezeData.Mailbox != null && breezeData.Mailbox.EmailAddress.HasValue())
            {
                model.MailboxReceived = breezeData.Mailbox.EmailAddress;
            }
            else
            {
                model.MailboxReceived = string.Empty;
            }

            if (firstCc.IsEmpty() && name.IsEmpty())
            {
                var reporter = UserManager.Get(item.Entity.ReportedBy);

                if (reporter != null)
                {
                    firstCc = reporter.Entity.Email;
                    name = reporter.Entity.Fullname;
                }
            }

            model.ToEmail = firstCc;
            model.ToName = name;
            model.CCEmail = string.Empty;

            // The newest enquiry may change recipients. If its sender is not already the To
            // address, the sender becomes To and the old To address is added to CC unless CC
            // already contains it.
            var previousEnquiries = GeminiContext.Enquiries.GetByIssueId(item.Id);

            if (previousEnquiries.Count > 0)
            {
                previousEnquiries.Sort((x, y) => x.Created.CompareTo(y.Created));

                var previousEnquiry = previousEnquiries[previousEnquiries.Count - 1];

                var previousEmailData = previousEnquiry.EnquiryData.FromJson<EmailEnquiryData>();

                if (previousEmailData.FromEmail.HasValue() && previousEmailData.FromEmail.IndexOf(model.ToEmail, StringComparison.InvariantCultureIgnoreCase) == -1)
                {
                    model.ToEmail = previousEmailData.FromEmail;
                    model.ToName = previousEmailData.FromName;

                    if (previousEmailData.CcEmail == null) previousEmailData.CcEmail = string.Empty;

                    // For example, a previous CC of "c" with firstCc "a" becomes "a;c". A CC that
                    // already contains "a" is kept as is.
                    model.CCEmail = previousEmailData.CcEmail.IndexOf(firstCc, StringComparison.InvariantCultureIgnoreCase) == -1 ?
                        firstCc + ';' + previousEmailData.CcEmail :
                        previousEmailData.CcEmail;
                }
                else
                {
                    model.CCEmail = previousEmailData.CcEmail ?? string.Empty;
                }

                // A previous To with several ';'-separated addresses means other people were
                // addressed. Apart from the chosen To and the mailbox that received the mail, they
                // are appended to To.
                if (previousEmailData.ToEmail.HasValue() && previousEmailData.ToEmail.IndexOf(";") > -1)
                {
                    var addCc = previousEmailData.ToEmail.Replace(model.ToEmail, "");

                    if (model.MailboxReceived.HasValue())
                    {
                        addCc = addCc.Replace(model.MailboxReceived, "");

                        if (model.ToEmail.HasValue())
                        {
                            model.ToEmail = model.ToEmail.Replace(model.MailboxReceived, "");
                        }
                    }

                    // Removing addresses leaves runs of separators. These are collapsed and the
                    // trailing ';' is trimmed, for example "x;;;y;" becomes "x;y".
                    model.ToEmail = (model.ToEmail + ';' + addCc).Replace(";;;", ";").Replace(";;", ";").TrimEnd(';');
                }

                model.CCEmail = model.CCEmail.TrimEnd(';');
            }

            // The app's own sending address is taken out of CC so replies are not copied back to
            // the mailbox.
            if (breezeData.From.HasValue() && model.CCEmail.Contains(breezeData.From, StringComparison.InvariantCultureIgnoreCase))
            {
                model.CCEmail = model.CCEmail.ReplaceIgnoreCase(breezeData.From, "").Replace(";;", ";");
                model.CCEmail = model.CCEmail.TrimStart(';');
                model.CCEmail = model.CCEmail.TrimEnd(';');
            }

            var emails = new List<BreezeReplyOptions.BreezeEmailProjects>();

            var option = GeminiContext.GlobalConfigurationWidgetStore.Get<BreezeReplyOptions>("4192EAA7-9D09-4E36-97C3-64FCE039EDB4");

            if (option != null && option.Value != null)
            {
                // Only active reply addresses are offered, limited to those scoped to this project
                // or to no project, and sorted by address text.
                emails = option.Value.Emails.FindAll(e => e.Active);
                emails = emails.FindAll(e => e.Projects.Count == 0 || e.Projects.Contains(item.Entity.ProjectId));
                emails.Sort((x, y) => x.Email.CompareTo(y.Email));
            }

            var found = emails.Find(e => String.Compare(e.Email, breezeData.From, StringComparison.InvariantCultureIgnoreCase) == 0);

            // If the default sender is not configured as a reply address, it is offered first as
            // "Name <address>". Otherwise that address is removed from To and CC.
            if (found == null)
            {
                emails.Insert(0, new BreezeReplyOptions.BreezeEmailProjects() { Active = true, Email = string.Format("{0} <{1}>", breezeData.Mailbox.Name, breezeData.From), UseUserFullname = false });
            }
            else if (found.Email.HasValue())
            {
                if (model.ToEmail.HasValue() && model.ToEmail.Contains(found.Email, StringComparison.InvariantCultureIgnoreCase))
                {
                    model.ToEmail = model.ToEmail.Replace(found.Email, "").Replace(";;", ";").TrimStart(';').TrimEnd(';');
                }

                if (model.CCEmail.HasValue() && model.CCEmail.Contains(found.Email, StringComparison.InvariantCultureIgnoreCase))
                {
                    model.CCEmail = model.CCEmail.Replace(found.Email, "").Replace(";;", ";").TrimStart(';').TrimEnd(';');
                }
            }

            // The "{current-user}" entry becomes the user's own address, unless that address is
            // already listed, in which case the placeholder is dropped to avoid a duplicate.
            var currentUser = emails.Find(e => String.Compare(e.Email, "{current-user}", StringComparison.InvariantCultureIgnoreCase) == 0);
            
            if (currentUser != null)
            {
                if (emails.Find(e => String.Compare(e.Email, UserContext.User.Entity.Email, StringComparison.InvariantCultureIgnoreCase) == 0) == null)
                {
                    currentUser.Email = UserContext.User.Entity.Email;
                }
                else
                {
                    emails.Remove(currentUser);
                }
            }

            foreach (var e in emails)
            {
                // This also changes found.Email when found has that flag, because found points to
                // the same list object.
                if (e.UseUserFullname)
                {
                    e.Email = string.Format("{0} <{1}>", UserContext.User.Fullname, e.Email);
                }
            }

            // With no match on the default sender, an entry equal to the address the mail was
            // received on is preselected instead.
            if (found == null && model.MailboxReceived.HasValue())
            {
                found = emails.Find(e => string.Compare(e.Email, model.MailboxReceived, StringComparison.InvariantCultureIgnoreCase)==0);
            }

            // With no sender from the alert data and still no selection, the first active reply
            // address for the project is used, and otherwise the first global one. The lookup uses
            // the full configured list, not the filtered one.
            if (breezeData.HasFrom == false && found == null && item.Entity.ProjectId != 0 && emails.Count > 0 && option != null && option.Value != null && option.Value.Emails != null)
            {
                var reply = option.Value.Emails.Find(e => e.Active  && e.Projects.Contains(item.Entity.ProjectId));

                if (reply == null)
                {
                    reply = option.Value.Emails.Find(e => e.Active && e.Projects.Count == 0);
                }

                if (reply != null)
                {
                    found = reply;
                }
            }

            if (GeminiApp.GeminiLicense.LicenseType == Rhino.Licensing.LicenseType.Hosting)
            {
                var hostedEmail = emails.Find(e => e.Email.Contains("@hosted-helpdesk.example", StringComparison.InvariantCultureIgnoreCase));

                if (hostedEmail != null)
                {
                    var url = UserContext.Url;

                    if (url.Contains(".hosted-helpdesk.example", StringComparison.InvariantCultureIgnoreCase))
                    {
                        url = url.Substring(0, url.IndexOf('.')).ReplaceIgnoreCase("http://", string.Empty).ReplaceIgnoreCase("https://", string.Empty);

                        if (url.HasValue())
                        {
                            hostedEmail.Email = url + "@hosted-helpdesk.example";
                        }
                    }
                }
            }

            // The selected value is found.Id, or 0 when nothing matched.
            model.FromEmail = new SelectList(emails, "Id", "Email", found == null ? 0 : found.Id);

            output.Success = true;

            output.Markup = new WidgetMarkup(@"views\breeze.cshtml", model);

            var alertTemplate = helper.Templates.Find(a => a.AlertType == AlertTemplateType.Custom && a.GetAssociatedProjects().Contains(item.Entity.ProjectId));

            if (alertTemplate == null)
            {
                alertTemplate = helper.Templates.Find(a => a.AlertType == AlertTemplateType.Custom && a.GetAssociatedProjects().Count == 0);
            }

            // A missing custom template replaces the widget with setup instructions. Because the
            // licence check comes after it, a missing licence message takes precedence over both.
            if (alertTemplate == null)
            {
                output.Markup = new WidgetMarkup("Add 'Email Reply (Breeze)' email template via Customize -> System -> Alert Templates");
            }

            if (!GeminiApp.LicenseSummary.HasBreeze())
            {
                output.Markup = new WidgetMarkup(UnlicensedMessage);
            }

            return output;
        }

        /// <summary>
        /// Supplies the widget's title as the localized "email reply" resource text.
        /// </summary>
        public override WidgetResult Caption(IssueDto issue)
        {
            var output = new WidgetResult();

            output.Success = true;

            output.Markup.Html = GetResource(ResourceKeys.EmailReply);

            return output;
        }
    }
}
