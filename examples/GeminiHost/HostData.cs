/*
 * Seeds the host's data for the example. Load clears and rebuilds the host's SQL tables, then
 * fills both the SQL tables and the context's repositories. LoadUsers puts the users into the
 * repositories and makes user 1 the request's user. LoadBreeze calls LoadUsers and then builds
 * everything the Breeze app reads on top of what Load created, so Load has to run first. Projects
 * are written to both stores with matching values. Users go to SQL in Load and to the repositories
 * in LoadUsers, under the same ids 1 and 2.
 */
namespace GeminiHostExample
{
    using System;
    using System.Collections.Generic;
    using System.Net.Mail;
    using System.Text;
    using Solvalix.Foundation.Commons.Extensions;
    using Solvalix.Gemini;
    using Solvalix.Gemini.Commons.Breeze;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Extensibility;
    using Solvalix.Gemini.Infrastructure;

    /// <summary>
    /// The host's data for the example: the host's tables are made anew with two projects, two
    /// users, four issues (one closed) and three comments (OPS-4's with an attachment), and the
    /// host's repositories hold the same projects.
    /// </summary>
    public static class HostData
    {
        /// <summary>
        /// Each call rebuilds the SQL tables, but the context's repositories are only added to, so
        /// a second call on the same context creates projects 1 and 2 and issues 1 to 4 again.
        /// </summary>
        public static void Load(GeminiContext context)
        {
            var sql = SQLService.Instance;
            // The database if it is missing, then the host's tables anew.
            sql.InstallSchema();
            // IF EXISTS keeps the drop from failing when some of these tables are absent, and one
            // statement removes all seven tables before the schema is installed again.
            sql.ExecuteQuery("DROP TABLE IF EXISTS gemini_issueattachments, gemini_issueaudit, breeze_enquiry, gemini_issuecomments, gemini_issues, gemini_users, gemini_projects");
            sql.InstallSchema();

            // The ids are set explicitly because later code refers to project 1 and project 2 by
            // number.
            foreach (var project in new[] { new Project() { Id = 1, Code = "WEB", Name = "Web shop" }, new Project() { Id = 2, Code = "OPS", Name = "Operations" } })
            {
                context.Projects.Create(project);
                // The @Id, @Code and @Name parameters match the project's property names, so the
                // SQL row gets the same values as the repository copy.
                sql.ExecuteQuery("INSERT INTO gemini_projects (projectid, projectcode, projectname) VALUES (@Id, @Code, @Name)", project);
            }

            // These users exist only in SQL at this point; the repository copies with the same ids
            // are created in LoadUsers.
            sql.ExecuteQuery(@"INSERT INTO gemini_users (userid, username, firstname, surname, emailaddress) VALUES
                (1, 'admin', 'Ada', 'Byron', 'ada@shop.test'), (2, 'jdoe', 'John', 'Doe', 'john.doe@shop.test')");

            // This is the base time for every issue. Each issue is dated its Id in days after it.
            var created = new DateTime(2024, 3, 1, 9, 0, 0);
            // Issue 2's description holds both quote kinds and a line break. Issue 3 has a null
            // description and is the only one with Closed set, six days after the base time.
            var issues = new[]
            {
                new Issue() { Id = 1, ProjectId = 1, Title = "Login fails with long password", Description = "Passwords over 64 characters are refused.", ReportedBy = 2 },
                new Issue() { Id = 2, ProjectId = 1, Title = "Basket total ignores discount", Description = "Line 'A' and \"B\"\nboth full price.", ReportedBy = 1 },
                new Issue() { Id = 3, ProjectId = 2, Title = "Nightly login audit job stops", Description = null, ReportedBy = 2, Closed = created.AddDays(6) },
                new Issue() { Id = 4, ProjectId = 2, Title = "Disk alert on db01", Description = "Usage at 91%.", ReportedBy = 1 }
            };

            foreach (var issue in issues)
            {
                // The chained assignment gives Created and Revised the same value. For example,
                // issue 3 gets the base plus three days, so its Closed value falls three days
                // after it was created.
                issue.Created = issue.Revised = created.AddDays(issue.Id);
                // Issues go only into the context's repository; no SQL row is written for them
                // here.
                context.Issues.Create(issue);
            }

            context.IssueComments.Create(new IssueComment() { IssueId = 1, ProjectId = 1, UserId = 1, Fullname = "Ada Byron", Comment = "Seen with 65 characters." });
            context.IssueComments.Create(new IssueComment() { IssueId = 2, ProjectId = 1, UserId = 2, Fullname = "John Doe", Comment = "Only with coupon codes." });
            // The 12 ASCII characters encode to 12 UTF-8 bytes, so the attachment's ContentLength
            // is 12 and matches its Content.
            var log = Encoding.UTF8.GetBytes("removed 4 GB");
            // Only this third comment, on issue 4 in project 2, carries an attachment. Its IssueId
            // and ProjectId repeat those of the comment.
            context.IssueComments.Create(new IssueComment()
            {
                IssueId = 4, ProjectId = 2, UserId = 1, Fullname = "Ada Byron", Comment = "Cleaned logs.",
                Attachments = { new IssueAttachment() { IssueId = 4, ProjectId = 2, Name = "cleanup.log", ContentType = "text/plain", ContentLength = log.Length, Content = log } }
            });
        }

        /// <summary>
        /// The host's users admin (1, the request's user) and jdoe (2), as in the host's tables.
        /// </summary>
        public static void LoadUsers(AppHost host)
        {
            // The id must be 1, because the last line of this method fetches user 1.
            host.Context.Users.Create(new User() { Id = 1, Username = "admin", Firstname = "Ada", Surname = "Byron", Email = "ada@shop.test", Language = "en" });
            host.Context.Users.Create(new User() { Id = 2, Username = "jdoe", Firstname = "John", Surname = "Doe", Email = "john.doe@shop.test", Language = "en" });
            // This line needs user 1 to exist already. It makes that repository user the one the
            // request acts as.
            host.UserContext.User.Entity = host.Context.Users.Get(1);
        }

        /// <summary>
        /// Breeze's part of the host: the users (admin may write in both projects and is in the comment
        /// visibility group Everyone), process template 1 (statuses Open and Closed, link types Related and
        /// Duplicate), the e-mail templates, one canned text, the close-ticket options, the reply addresses,
        /// the mailbox "Support" of queue 1 (project WEB) with one e-mail waiting, issue 1 from Carol's e-mail
        /// to it, and a change of issue 2 by jdoe.
        /// The host's settings and sent mail start anew.
        /// </summary>
        public static void LoadBreeze(AppHost host)
        {
            var context = host.Context;
            // Clearing the outbox first means printed mail can only come from commands run after
            // this point.
            Solvalix.Gemini.Mailer.MailOutbox.Sent.Clear();
            // This replaces the global configuration outright. The Url comes from the host's user
            // context, and the poll interval is given as the string "10".
            GeminiApp.Config = new GeminiConfiguration() { Url = host.UserContext.Url, EmailAlertsEnabled = true, EmailAlertsPollInterval = "10", SMTPFromEmailAddress = "gemini@shop.test", SMTPFromDisplayName = "Gemini" };

            // Users come first because the group membership below and the request's user both
            // refer to user 1.
            LoadUsers(host);
            // UnionWith adds projects 1 and 2 to the write set and ignores ids that are already
            // there.
            host.UserContext.PermissionsManager.WriteProjects.UnionWith(new[] { 1, 2 });
            context.ProjectGroups.Create(new ProjectGroup() { Id = 1, Name = "Everyone" });
            context.ProjectGroups.Memberships.Create(new ProjectGroupMembership() { ProjectGroupId = 1, UserId = 1 });

            // Both projects share template 1, so the two statuses and two link types below apply
            // to each of them.
            context.Projects.Get(1).TemplateId = context.Projects.Get(2).TemplateId = 1;
            // Closed is the only status marked IsFinal.
            context.Statuses.AddRange(new[] { new Status() { Id = 1, TemplateId = 1, Label = "Open" }, new Status() { Id = 2, TemplateId = 1, Label = "Closed", IsFinal = true } });
            context.LinkTypes.AddRange(new[] { new LinkType() { Id = 1, TemplateId = 1, Label = "Related" }, new LinkType() { Id = 2, TemplateId = 1, Label = "Duplicate" } });

            context.AlertTemplates.Add(new AlertTemplate() { AlertType = AlertTemplateType.Custom, Content = "<p>@Model.TheBag.Comment.Entity.Comment</p><p>@Model.Sender.Fullname on @Model.TheItem.IssueKey</p>" });
            context.AlertTemplates.Add(new AlertTemplate() { AlertType = AlertTemplateType.Breeze, Content = "<p>@Model.TheBag.Comment.Entity.Comment</p>", Options = { Subject = "Re: @Model.TheItem.Title [@Model.TheItem.IssueKey]" } });
            context.AlertTemplates.Add(new AlertTemplate() { AlertType = AlertTemplateType.BreezeGeneric, Content = "<p>Dear @Model.OriginatorName, we have your ticket @Model.TheItem.IssueKey.</p>" });
            context.TemplatedContents.Create(new TemplatedContentResponse() { Name = "Thanks", Response = "Hello @Model.ToFirstname, thanks for reporting @Model.TheItem.IssueKey.", Areas = { ETemplateAssociatedAreas.Breeze } });
            // TemplateClosedStatus holds the pair 1 → 2, which are the ids of template 1 and of
            // its final status, Closed.
            context.BreezeCloseTicketOptionsBusiness.Create(new BreezeCloseTicketOptions() { ConfirmationText = "<p>@Model.TheItem.IssueKey is closed.</p>", TemplateClosedStatus = { { 1, 2 } } });
            // The reply options are stored under the Breeze app id. Both addresses are active, and
            // only the second one sets UseUserFullname.
            context.GlobalConfigurationWidgetStore.Save(Solvalix.Gemini.Breeze.Constants.AppId, new BreezeReplyOptions()
            {
                Emails = { new BreezeReplyOptions.BreezeEmailProjects() { Id = 1, Email = "support@shop.test", Active = true }, new BreezeReplyOptions.BreezeEmailProjects() { Id = 2, Email = "{current-user}", Active = true, UseUserFullname = true } }
            });

            // Create returns the mailbox, and its Id is used below both as the mail-server key and
            // as issue 1's MailboxId.
            var mailbox = context.EnquiryMailboxes.Create(new EnquiryMailbox() { Name = "Support", EmailAddress = "support@shop.test", Mode = MailboxMode.POP });
            // The queue links the mailbox to project 1. The enquiry further down names queue 1.
            context.EnquiryQueues.Create(new EnquiryQueue() { Name = "Web shop", Enabled = true, ProjectId = 1, EnquiryMailboxes = { mailbox } });
            var waiting = new MailMessage("dave@client.test", "support@shop.test", "Basket shows old prices", "Since this morning.");
            // The header is set explicitly, so the waiting message has a known Message-ID that
            // differs from the RawId of issue 1's enquiry.
            waiting.Headers["Message-ID"] = "<basket-1@client.test>";
            // The list held under the mailbox's id is the mail waiting in that mailbox; it
            // contains just the one message.
            context.MailServer[mailbox.Id] = new List<MailMessage>() { waiting };

            var issue = context.Issues.Get(1);
            issue.MailboxId = mailbox.Id;
            issue.OriginatorType = IssueOriginatorType.EmailCreated;
            // OriginatorData joins the sender's name and address with '|'.
            issue.OriginatorData = "Carol Client|carol@client.test";
            // The issue was changed after Get, and Update writes those changes back to the
            // repository.
            context.Issues.Update(issue);
            var data = new EmailEnquiryData() { FromEmail = "carol@client.test", FromName = "Carol Client", ToEmail = "support@shop.test", SubjectLine = issue.Title };
            // The enquiry data is stored as JSON. Its Created value is copied from issue 1, so the
            // enquiry and the issue share the same time.
            context.Enquiries.Create(new Enquiry() { IssueId = 1, QueueId = 1, ProjectId = 1, EnquiryData = data.ToJson(), RawId = "<login-1@client.test>", Created = issue.Created });

            // This audit entry records user 2 changing issue 2's Status to Open.
            context.IssueAudits.Create(new IssueAudit() { IssueId = 2, UserId = 2, Created = new DateTime(2024, 3, 10, 12, 0, 0), FieldChanged = "Status", ValueAfter = "Open" });
        }
    }
}
