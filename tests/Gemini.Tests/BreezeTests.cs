/*
 * Drives the Breeze app's reply widget, close-ticket link, merge widget, reply API, timer job and
 * new-issue listener through an AppHost seeded with the example data. xUnit builds a new instance
 * for every test, so the constructor loads the base data and the Breeze data into a fresh host
 * each time. Call posts form fields plus one fixed text attachment to a controller action, Api
 * sends an optional JSON body to a routed API, and Json reads a ContentResult. The assertions then
 * read back what the host kept: its context tables, its widget stores, the SQL tables and the
 * MailOutbox.Sent list.
 */
namespace Gemini.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Web.Mvc;
    using GeminiHostExample;
    using Newtonsoft.Json.Linq;
    using Solvalix.Foundation.Commons.Extensions;
    using Solvalix.Gemini;
    using Solvalix.Gemini.Breeze;
    using Solvalix.Gemini.Commons.Breeze;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Extensibility;
    using Solvalix.Gemini.Extensibility.Apps;
    using Solvalix.Gemini.Infrastructure.Helpers;
    using Solvalix.Gemini.Infrastructure.TimerJobs;
    using Solvalix.Gemini.Mailer;
    using Xunit;

    /// <summary>
    /// Breeze's jobs through its controllers, API, timer job and listener, on the example host's data
    /// (HostData.Load and LoadBreeze): issue WEB-1 came in by e-mail from Carol through mailbox Support,
    /// WEB-2 has a change by jdoe, WEB-1 and WEB-2 have a comment, OPS-4 one with an attachment; admin
    /// (Ada) writes in both projects.
    /// The host's licence has no Breeze.
    /// </summary>
    public class BreezeTests
    {
        /// <summary>
        /// One host per test instance; the tests below change its Context, UserContext and
        /// permissions freely.
        /// </summary>
        private readonly AppHost m_Host = new AppHost("http://localhost/gemini");

        public BreezeTests()
        {
            HostData.Load(m_Host.Context);
            HostData.LoadBreeze(m_Host);
        }

        /// <summary>
        /// Each form entry is split at its first '=' only, so a value may itself contain '='. Every
        /// call also uploads one file, log.txt holding "trace". That is why replies sent through
        /// Call count one attachment and mail log.txt.
        /// </summary>
        private object Call(Type app, string url, string method = "POST", params string[] form)
        {
            var values = new NameValueCollection();
            foreach (var pair in form.Select(f => f.Split(new[] { '=' }, 2)))
            {
                values.Add(pair[0], pair[1]);
            }

            return m_Host.Call(app, url, values, method, new List<HostPostedFile>() { new HostPostedFile("log.txt", "text/plain", Encoding.UTF8.GetBytes("trace")) });
        }

        /// <summary>
        /// The body is serialized to JSON only when one is given, so a null body sends none. The
        /// route is resolved among the API controllers in BreezeController's assembly, and the raw
        /// result comes back as object: a DTO, a string or an HttpResponseMessage.
        /// </summary>
        private object Api(string method, string url, object body = null)
        {
            return m_Host.CallApi(typeof(BreezeController).Assembly, method, url, body?.ToJson());
        }

        /// <summary>
        /// Only for actions that answer with a ContentResult; any other result fails the cast
        /// before parsing.
        /// </summary>
        private static JObject Json(object result)
        {
            return JObject.Parse(((ContentResult)result).Content);
        }

        /// <summary>
        /// Builds the token that a close-ticket link carries: the text "1+" followed by the issue
        /// id, encrypted with the helper's key plus a fixed suffix. For issue 1 the plain text is
        /// "1+1". An id that has no issue still yields a well-formed token, which the refusal
        /// theory relies on.
        /// </summary>
        private static string CloseData(int issueId)
        {
            return SecretsHelper.Encrypt("1+" + issueId, SecretsHelper.EncryptionKey + "breeze_$");
        }

        [Fact]
        public void WidgetShowsUnlicensedAnswerAndCaption()
        {
            // The licence lacks Breeze, so show still succeeds, but its markup is the unlicensed
            // notice instead of the widget; caption still answers with its label.
            var show = (WidgetResult)Call(typeof(BreezeController), "show", "GET", "issue=1");

            Assert.True(show.Success);
            Assert.Equal("Breeze: not included in this licence.", show.Markup.Html);
            Assert.Equal("Email Reply", ((WidgetResult)Call(typeof(BreezeController), "caption")).Markup.Html);
        }

        [Fact]
        public void AddReplyMailsTheReplyAndStoresItAsComment()
        {
            // The fields follow the widget's form names: the editor content, the To address and
            // display name, CC, a visibility of -1 and From=0. The From header below shows that
            // From=0 sends from the Support mailbox.
            var json = Json(Call(typeof(BreezeController), "addreply/1", "POST", "breeze-comments-wysiwyg-content=We are on it", "breeze-to=carol@client.test",
                "breeze-to-email=carol@client.test", "breeze-to-name=Carol Client", "breeze-cc=boss@client.test", "breeze-visibility=-1", "From=0"));

            Assert.True((bool)json["success"], json.ToString());
            // visibilities holds three rendered sections. The first shows the new comment with the
            // one attachment that Call uploads; the third counts issue 1's comments, one seeded
            // plus this reply, making 2.
            Assert.Contains("Ada Byron: We are on it (1 attachments)", (string)json["visibilities"][0]["Value"]);
            Assert.Contains("<li>AssociatedComments: 4</li>", (string)json["visibilities"][1]["Value"]);
            Assert.Contains("WEB-1 (2 comments)", (string)json["visibilities"][2]["Value"]);
            var mail = Assert.Single(MailOutbox.Sent);
            // To is built from breeze-to-email and breeze-to-name, and CC is passed on as given.
            Assert.Equal(("\"Support\" <support@shop.test>", "\"Carol Client\" <carol@client.test>", "boss@client.test"), (mail.From.ToString(), mail.To.ToString(), mail.CC.ToString()));
            // Form replies use the "[KEY] - title" subject, while the API reply below uses "Re:
            // title [KEY]".
            Assert.Equal("[WEB-1] - Login fails with long password", mail.Subject);
            Assert.Equal("<p>We are on it</p><p>Ada Byron on WEB-1</p>", mail.Body);
            Assert.Equal("log.txt", Assert.Single(mail.Attachments).Name);

            // The reply is the newest comment on issue 1 and is marked as an update. Its JSON
            // originator data keeps the CC, and the uploaded file is stored as its attachment; the
            // widget store also gains the issue's BreezeData entry.
            var comment = m_Host.Context.IssueComments.GetByIssue(1).Last();
            Assert.Equal(IssueOriginatorType.Updates, comment.OriginatorType);
            Assert.Equal("boss@client.test", comment.OriginatorData.FromJson<EmailEnquiryData>().CcEmail);
            Assert.Equal("trace", Encoding.UTF8.GetString(Assert.Single(comment.Attachments).Content));
            Assert.NotNull(m_Host.Context.IssueWidgetStore.Get<BreezeData>(1, Constants.AppId, Constants.ContentControlId));
        }

        [Fact]
        public void AddReplyRefusesWithoutPermissionAndDropsCommentWithoutRecipients()
        {
            // With no To field the send fails and the comment is dropped too: issue 1 still has
            // only its seeded comment, and nothing is mailed.
            var json = Json(Call(typeof(BreezeController), "addreply/1", "POST", "breeze-comments-wysiwyg-content=Hi"));

            Assert.Equal("Could not send email", (string)json["Message"]);
            Assert.Single(m_Host.Context.IssueComments.GetByIssue(1));
            Assert.Empty(MailOutbox.Sent);

            // Once write access is removed, the reply is refused with the permission message even
            // though a recipient is given.
            m_Host.UserContext.PermissionsManager.WriteProjects.Clear();
            Assert.Equal("No Permissions", (string)Json(Call(typeof(BreezeController), "addreply/1", "POST", "breeze-comments-wysiwyg-content=Hi", "breeze-to=carol@client.test"))["Message"]);
        }

        [Fact]
        public void CheckUpdatesRendersChangesByOthersSinceTheTime()
        {
            // Adds a title change by user 1 on issue 2. It falls after both since-times below, yet
            // neither call counts it, so o2 reflects only the seeded status change.
            m_Host.Context.IssueAudits.Create(new IssueAudit() { IssueId = 2, UserId = 1, Created = new DateTime(2024, 3, 11), FieldChanged = "Title", ValueAfter = "Mine" });

            // sinceWhenUtc is passed as DateTime ticks. From the earlier time the seeded status
            // change is the one update: o2 is the count and o1 the rendered list.
            var result = Json(Call(typeof(BreezeController), "checkupdates/2", "GET", "sinceWhenUtc=" + new DateTime(2024, 3, 9).Ticks))["Result"];
            Assert.Equal(1, (int)result["o2"]);
            Assert.Contains("<li>2024-03-10 12:00:00Z Status: Open</li>", (string)result["o1"]);

            // From a time after the status change nothing is left, which gives a zero count and
            // empty markup.
            result = Json(Call(typeof(BreezeController), "checkupdates/2", "GET", "sinceWhenUtc=" + new DateTime(2024, 3, 10, 13, 0, 0).Ticks))["Result"];
            Assert.Equal((0, ""), ((int)result["o2"], (string)result["o1"]));
        }

        [Fact]
        public void CloseTicketLinkClosesTheIssueWithFinalComment()
        {
            // The options object for project 1 is changed in place; the page texts below show that
            // the controller sees the final-comment setting and text.
            var options = m_Host.Context.BreezeCloseTicketOptionsBusiness.Get(1);
            options.AllowFinalComment = true;
            options.FinalCommentText = "<p>Thanks, @Model.TheItem.IssueKey is closed.</p>";

            // A GET of the link already closes issue 1 and returns the page with AddComment set.
            // The rendered form posts back to the same apply URL.
            var view = (ViewResult)Call(typeof(BreezeController), "close-ticket/apply", "GET", "data=" + CloseData(1));
            var page = (BreezeCloseTicketModel)view.Model;
            Assert.Equal(("<p>WEB-1 is closed.</p>", true), (page.Data, page.AddComment));
            Assert.Matches("<p>WEB-1 is closed.</p>\\s*<form method=\"post\" action=\"http://localhost/gemini/apps/BreezeController/close-ticket/apply\">", AppHost.RenderView(typeof(BreezeController), view));
            Assert.True(m_Host.Context.Issues.Get(1).Closed.HasValue);

            // Posting the form with a comment adds the closing comment. Issue 1 then holds its
            // seeded comment, which is not closing, followed by the new closing one.
            page = (BreezeCloseTicketModel)((ViewResult)Call(typeof(BreezeController), "close-ticket/apply", "POST", "data=" + CloseData(1), "commentsWysiwygContent=All good")).Model;
            Assert.Equal("<p>Thanks, WEB-1 is closed.</p>", page.Data);
            Assert.Equal(new[] { false, true }, m_Host.Context.IssueComments.GetByIssue(1).Select(c => c.IsClosing));
        }

        [Theory]
        [InlineData("not-a-link", "Sorry, ticket not found")]
        [InlineData("99", "Sorry, ticket not found")]
        [InlineData("4", "Sorry, cannot close ticket. Please try again.")]
        public void CloseTicketLinkRefusals(string issue, string answer)
        {
            // Set before every case. For issue 4, which belongs to project 2, the close is then
            // refused with the retry message. A string that is not a token and a token for the
            // missing issue 99 both give "not found", and issue 4 stays open throughout.
            m_Host.Context.Projects.Get(2).TemplateId = 7;
            var data = issue == "not-a-link" ? issue : CloseData(int.Parse(issue));

            Assert.Equal(answer, ((BreezeCloseTicketModel)((ViewResult)Call(typeof(BreezeController), "close-ticket/apply", "GET", "data=" + data)).Model).Data);
            Assert.False(m_Host.Context.Issues.Get(4).Closed.HasValue);
        }

        [Fact]
        public void MergeTakesInTheItemsAndLinksAndClosesThem()
        {
            // An enquiry row for OPS-4 in project 2. After the merge a single row points at issue
            // 2 with the key [WEB-2], so the enquiry follows the item into its target.
            SQLService.Instance.ExecuteQuery("INSERT INTO breeze_enquiry (queueid, issueid, projectid, issuekey, enquirydata, rawid) VALUES (1, 4, 2, '[OPS-4]', '{}', '<disk@x>')");

            // merge is repeated once per source key, and the unknown key "nothing" does not stop
            // the merge from succeeding. link and status ask for a duplicate link and the Closed
            // status.
            var json = Json(Call(typeof(BreezeMergeController), "merge/2", "POST", "merge=OPS-4", "merge=nothing", "link=true", "linkName=duplicate", "status=true", "statusName=Closed"));

            Assert.True((bool)json["Success"], json.ToString());
            // OPS-4's comment and its attachment are copied onto issue 2 as its newest comment.
            // OPS-4's description is appended to issue 2's under a bold header naming the source.
            var copied = m_Host.Context.IssueComments.GetByIssue(2).Last();
            Assert.Equal(("Cleaned logs.", "removed 4 GB"), (copied.Comment, Encoding.UTF8.GetString(Assert.Single(copied.Attachments).Content)));
            Assert.EndsWith("<span style='font-weight:bold;'>------ From: GEM:4 ------</span><br/>Usage at 91%.", m_Host.Context.Issues.Get(2).Description);
            Assert.True(m_Host.Context.Issues.Get(4).Closed.HasValue);
            Assert.Equal("[WEB-2]", SQLService.Instance.RunQuery<string>("SELECT issuekey FROM breeze_enquiry WHERE issueid = 2").Single());

            // The merge widget for issue 2 offers the keys as a quoted, comma-joined list, along
            // with the two link types and the single status. Its rendered view names the target
            // key.
            var show = (WidgetResult)Call(typeof(BreezeMergeController), "show", "GET", "issue=2");
            var model = (MergeModel)show.Markup.Model;
            Assert.Equal(("views\\merge.cshtml", "\"WEB-2\",\"OPS-4\""), (show.Markup.ViewPath, model.Links));
            Assert.Equal(new[] { "Related", "Duplicate" }, model.LinkTypes.Select(l => l.Text));
            Assert.Equal(new[] { "Closed" }, model.Stauses.Select(s => s.Text));
            Assert.Contains("Merge into WEB-2 <input name=\"merge\" />", AppHost.RenderView(typeof(BreezeMergeController), show));
            // The merge left exactly one link, with type id 2.
            Assert.Equal(2, Assert.Single(m_Host.Context.IssueLinks).LinkTypeId);
            Assert.Equal("Merge", ((WidgetResult)Call(typeof(BreezeMergeController), "caption")).Markup.Html);
        }

        [Fact]
        public void ApiOffersRecipientsSendersAndCannedResponses()
        {
            // The recipient and name come from issue 1's originator. The sender list holds the
            // acting user first and the Support mailbox second, with FromSelected 1.
            var options = (EmailReplyOptions)Api("GET", "api/breezereply/getoptions/1");

            Assert.Equal(("carol@client.test", "Carol Client", 1), (options.To, options.ToName, options.FromSelected));
            Assert.Equal(new[] { "Ada Byron <ada@shop.test>", "support@shop.test" }, options.From.Select(f => f.Email));
            Assert.Equal(new[] { "Thanks" }, ((List<Solvalix.Gemini.Commons.Dto.TemplatedContentResponseDto>)Api("GET", "api/breezereply/getcannedresponses/1")).Select(c => c.Name));
            // Canned response 1, rendered for issue 1.
            Assert.Equal("Hello Carol, thanks for reporting WEB-1.", Api("GET", "api/breezereply/getcannedresponse/1/1"));

            // Creates a version with a release date and marks issue 1 as fixed in version id 1
            // directly in SQL. After the template text changes, the same call renders the new text
            // with the version's year and the recipient's full name.
            m_Host.Context.Versions.Create(new Solvalix.Gemini.Commons.Entity.Version() { ReleaseDate = new DateTime(2024, 4, 1) });
            SQLService.Instance.ExecuteQuery("UPDATE gemini_issues SET fixedinversionid = 1 WHERE issueid = 1");
            m_Host.Context.TemplatedContents.Get(1).Response = "Fixed in @(Model.VersionReleaseDate?.Year) for @Model.ToFullname.";
            Assert.Equal("Fixed in 2024 for Carol Client.", Api("GET", "api/breezereply/getcannedresponse/1/1"));
        }

        [Fact]
        public void ApiPostReplyMailsTheReplyAndStoresItAsComment()
        {
            // FromSelected 2 matches the single From entry with Id 2. UseUserFullname makes the
            // From header carry the acting user's full name.
            var reply = new EmailReplyOptions() { To = "carol@client.test", Bcc = "audit@shop.test", Reply = "Fixed", FromSelected = 2 };
            reply.From.Add(new BreezeReplyOptions.BreezeEmailProjects() { Id = 2, Email = "Ada Byron <ada@shop.test>", UseUserFullname = true });
            reply.Attachments.Add(new EmailReplyOptions.EmailAttachment() { Name = "fix.patch", ContentType = "text/plain", Content = Encoding.UTF8.GetBytes("+1"), ContentLength = 2 });

            // The call answers with the reply rendered as HTML.
            Assert.Equal("<p>Fixed</p>", Api("POST", "api/breezereply/reply/1", reply));

            // The mail goes to To with the Bcc address and carries the attachment given in the
            // request.
            var mail = Assert.Single(MailOutbox.Sent);
            Assert.Equal(("\"Ada Byron\" <ada@shop.test>", "carol@client.test", "audit@shop.test"), (mail.From.ToString(), mail.To.ToString(), mail.Bcc.ToString()));
            Assert.Equal("Re: Login fails with long password [WEB-1]", mail.Subject);
            Assert.Equal("fix.patch", Assert.Single(mail.Attachments).Name);
            // API replies are stored as e-mail comments, unlike the form path's update comments,
            // and keep the request's attachment.
            var comment = m_Host.Context.IssueComments.GetByIssue(1).Last();
            Assert.Equal((IssueOriginatorType.Email, "Fixed", 1), (comment.OriginatorType, comment.Comment, comment.Attachments.Count));
        }

        [Fact]
        public void ApiAnswersNotFoundForbiddenAndError()
        {
            var reply = new EmailReplyOptions() { To = "carol@client.test", Reply = "Hi" };
            reply.From.Add(new BreezeReplyOptions.BreezeEmailProjects() { Id = 5, Email = "Boss <ceo@elsewhere.test>" });

            // An unknown issue and an unknown canned-response id both answer 404.
            Assert.Equal(HttpStatusCode.NotFound, ((HttpResponseMessage)Api("GET", "api/breezereply/getoptions/99")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, ((HttpResponseMessage)Api("GET", "api/breezereply/getcannedresponse/1/9")).StatusCode);
            // A sender with Id 5 and an address outside the configured senders is refused with
            // 403.
            Assert.Equal(HttpStatusCode.Forbidden, ((HttpResponseMessage)Api("POST", "api/breezereply/reply/1", reply)).StatusCode);
            reply.To = string.Empty;
            // With the Support sender but an empty To, the send fails with 500.
            reply.From[0].Email = "support@shop.test";
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpResponseMessage)Api("POST", "api/breezereply/reply/1", reply)).StatusCode);
            reply.To = "carol@client.test";
            // Removing the Breeze alert templates makes an otherwise valid reply fail with 500.
            m_Host.Context.AlertTemplates.RemoveAll(a => a.AlertType == AlertTemplateType.Breeze);
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpResponseMessage)Api("POST", "api/breezereply/reply/1", reply)).StatusCode);
            // None of the failed replies left a comment or a mail.
            Assert.Single(m_Host.Context.IssueComments.GetByIssue(1));
            Assert.Empty(MailOutbox.Sent);
            // A GET on the reply route is not answered with a status; the host throws
            // ArgumentException instead.
            Assert.Throws<ArgumentException>(() => Api("GET", "api/breezereply/reply/1"));

            // Read access alone to project 1 gets 403 for the options. Issue 4, in project 2 where
            // no access remains, answers 404.
            m_Host.UserContext.PermissionsManager.WriteProjects.Clear();
            m_Host.UserContext.PermissionsManager.ReadProjects.Add(1);
            Assert.Equal(HttpStatusCode.Forbidden, ((HttpResponseMessage)Api("GET", "api/breezereply/getoptions/1")).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, ((HttpResponseMessage)Api("GET", "api/breezereply/getcannedresponses/4")).StatusCode);
        }

        [Fact]
        public void TimerJobIsUnlicensedAndKeepsItsSchedule()
        {
            // RunTimerJob answers false for the unlicensed job, and nothing is processed: mailbox
            // 1 still holds its one message and no issue is created from it.
            Assert.False(m_Host.RunTimerJob(typeof(BreezeTimerApp).Assembly));
            Assert.Single(m_Host.Context.MailServer[1]);
            Assert.Equal(4, m_Host.Context.Issues.GetAll().Count);

            var job = new BreezeTimerApp();
            var store = m_Host.Context.GlobalConfigurationWidgetStore;
            // The interval defaults to 10 minutes. Saving a cron schedule stores it without
            // touching the reply options kept in the same global store, which still list the
            // support mailbox first.
            Assert.Equal(10, job.GetInterval(store).IntervalInMinutes);
            job.SetInterval(store, new TimerJobSchedule() { Cron = "0 * * * *" });
            Assert.Equal("0 * * * *", job.GetInterval(store).Cron);
            Assert.Equal("support@shop.test", store.Get<BreezeReplyOptions>(Constants.AppId).Value.Emails[0].Email);
            // With an empty schedule saved and the config poll interval cleared, the job falls
            // back to 5 minutes. This static config change is not undone here.
            job.SetInterval(store, new TimerJobSchedule());
            GeminiApp.Config.EmailAlertsPollInterval = null;
            Assert.Equal(5, job.GetInterval(store).IntervalInMinutes);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ListenerSendsNoAcknowledgementUnlicensedOrWithAlertsOff(bool alerts)
        {
            // The static alert setting differs per case. Issue 2 is given an originator in
            // name|address form, so an acknowledgement would have a recipient, yet none is mailed
            // in either case.
            GeminiApp.Config.EmailAlertsEnabled = alerts;
            SQLService.Instance.ExecuteQuery("UPDATE gemini_issues SET originatordata = 'Dave|dave@client.test' WHERE issueid = 2");

            // Raises the issue-created event for issue 2 to the listeners in
            // BreezeWebCreateListener's assembly.
            m_Host.IssueCreated(typeof(BreezeWebCreateListener).Assembly, 2);

            Assert.Empty(MailOutbox.Sent);
        }
    }
}
