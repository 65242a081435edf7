/*
 * Drives the Zombie controller through an AppHost: issue search by key or title, backup of the
 * host tables into a zip of INSERT statements, download of the last zip, and the widget calls. The
 * constructor loads the example data and then passes an e-mail enquiry on OPS-4 through
 * EnquiryManager, so the tables also hold the comment, audit entry and enquiry it produces. Backup
 * runs dobackup and reads the zip's single entry line by line. HostRows snapshots every table as
 * JSON, so a replayed backup can be compared with the state before it.
 */
namespace Gemini.Tests
{
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Web.Mvc;
    using GeminiHostExample;
    using Ionic.Zip;
    using Newtonsoft.Json.Linq;
    using Solvalix.Foundation.Commons.Extensions;
    using Solvalix.Gemini.Commons.Breeze;
    using Solvalix.Gemini.Extensibility;
    using Solvalix.Gemini.Extensibility.Apps;
    using Solvalix.Gemini.Infrastructure.Managers.Breeze;
    using Xunit;

    /// <summary>
    /// Zombie's jobs through its controller, on the example host's data: projects WEB (1) and OPS (2),
    /// users admin (ada@shop.test) and jdoe, issues 1-4 (3 closed), comments on issues 1, 2 and 4
    /// (OPS-4's with an attachment); and an e-mail from Erin Buyer on OPS-4, which the host's mail
    /// processing stores as a comment, its history entry and an enquiry.
    /// </summary>
    public class ZombieTests
    {
        /// <summary>
        /// The host's tables, in the order the backup writes them.
        /// </summary>
        private static readonly string[] Tables = { "gemini_projects", "gemini_users", "gemini_issues", "gemini_issuecomments", "gemini_issueattachments", "gemini_issueaudit", "breeze_enquiry" };

        private readonly AppHost m_Host = new AppHost("http://localhost/gemini");

        public ZombieTests()
        {
            HostData.Load(m_Host.Context);
            // The reply-style subject names [OPS-4]. The backup counts below show the resulting
            // comment landing on issue 4.
            var data = new EmailEnquiryData() { FromEmail = "erin@buyer.test", FromName = "Erin Buyer", ToEmail = "support@shop.test", SubjectLine = "Re: [OPS-4]" };
            new EnquiryManager(m_Host.IssueManager()).Process(new Enquiry() { ProjectId = 2, RawEnquiry = "Full again.", EnquiryData = data.ToJson() });
        }

        private static string HostRows()
        {
            // Builds one statement that concatenates, for each table in Tables order, the JSON
            // array of its rows sorted by the whole row, so the snapshot does not depend on
            // physical row order. A table with no rows gives NULL, which concat skips.
            return SQLService.Instance.RunQuery<string>($"SELECT concat({string.Join(", ", Tables.Select(t => $"(SELECT json_agg(r ORDER BY r) FROM {t} r)"))})").Single();
        }

        private object Call(string url, params string[] form)
        {
            var values = new NameValueCollection();
            // Splits at every '=' and keeps the first two parts, so a value holding '=' is cut at
            // it. For example, "Issues=1) OR (1=1" sends "1) OR (1".
            foreach (var pair in form.Select(f => f.Split('=')))
            {
                values.Add(pair[0], pair[1]);
            }

            return m_Host.Call(typeof(Zombie.Zombie), url, values);
        }

        private static JObject Json(object result)
        {
            return JObject.Parse(((ContentResult)result).Content);
        }

        /// <summary>
        /// Runs a backup and reads the lines of the zip it reports.
        /// </summary>
        private string[] Backup(params string[] form)
        {
            // A refused backup fails the test with the controller's message. Result is the path of
            // the written zip, which must hold exactly one entry, and blank lines such as the one
            // after the final newline are dropped.
            var json = Json(Call("dobackup", form));
            Assert.True((bool)json["Success"], (string)json["Message"]);

            using (var zip = ZipFile.Read((string)json["Result"]))
            {
                return AppHost.ReadEntry(zip.Single()).Split('\n').Where(l => l.Length > 0).ToArray();
            }
        }

        [Fact]
        public void GetIssuesFindsTermInKeysAndTitles()
        {
            // Matching ignores case: LOGIN finds both titles containing "login", in the order
            // shown.
            var found = Json(Call("getissues", "term=LOGIN"))["Result"];

            Assert.Equal(new[] { "WEB-1 - Login fails with long password", "OPS-3 - Nightly login audit job stops" }, found.Select(i => (string)i["ItemText"]));
            Assert.Equal(new[] { 1, 3 }, found.Select(i => (int)i["ItemId"]));
            // A lower-case key finds its issue too.
            Assert.Equal(new[] { 4 }, Json(Call("getissues", "term=ops-4"))["Result"].Select(i => (int)i["ItemId"]));
        }

        [Fact]
        public void BackupOfAllReplaysTheHostTables()
        {
            var lines = Backup();
            var before = HostRows();

            // Each row gets one INSERT: 2 projects, 2 users, 4 issues, 4 comments (three seeded
            // plus the enquiry's), 1 attachment, 1 audit entry and 1 enquiry, making 15.
            Assert.Equal(2 + 2 + 4 + 4 + 1 + 1 + 1, lines.Length);
            // The third word of each line is the table name, and the distinct names in order equal
            // Tables, so the tables are written in that order.
            Assert.Equal(Tables, lines.Select(l => l.Split(' ')[2]).Distinct());
            Assert.Contains(lines, l => l.Contains("ada@shop.test"));

            // Empties every table and replays the backup as one script; the snapshot must then
            // match the one taken before.
            SQLService.Instance.ExecuteQuery($"TRUNCATE {string.Join(", ", Tables)}");
            SQLService.Instance.ExecuteQuery(string.Join("\n", lines));

            Assert.Equal(before, HostRows());
        }

        [Fact]
        public void BackupOfChosenIssuesAnonymized()
        {
            // Gives issue 2 an originator, so that its name and address are among what anonymizing
            // must remove.
            SQLService.Instance.ExecuteQuery("UPDATE gemini_issues SET originatordata = 'Carol Client|carol@client.test' WHERE issueid = 2");
            // The id list may contain spaces.
            var lines = Backup("Issues=2, 4", "Anonymize=true");

            // Only the chosen issues and their comments are written, two of them on issue 4, yet
            // every table appears, projects and users included.
            Assert.Equal(new[] { "2", "4" }, IssueIds(lines, "gemini_issues"));
            Assert.Equal(new[] { "2", "4", "4" }, IssueIds(lines, "gemini_issuecomments"));
            Assert.Equal(Tables, lines.Select(l => l.Split(' ')[2]).Distinct());
            // No user, originator or enquirer name or address survives; users are written under
            // generated names with placeholder addresses.
            Assert.DoesNotContain(lines, l => Regex.IsMatch(l, "ada@shop.test|Byron|jdoe|Carol|carol@|Erin|erin@"));
            Assert.Contains(lines, l => l.Contains("\"username\":\"user2\"") && l.Contains("user2@example.invalid"));
        }

        /// <summary>
        /// The issue ids in the backup lines of the table.
        /// </summary>
        private static string[] IssueIds(string[] lines, string table)
        {
            // Takes the first "issueid":N in each of the table's INSERT lines.
            return lines.Where(l => l.StartsWith($"INSERT INTO {table} ")).Select(l => Regex.Match(l, "\"issueid\":(\\d+)").Groups[1].Value).ToArray();
        }

        [Fact]
        public void BackupRefusesListWithMoreThanIds()
        {
            // Removes any zip left by an earlier test, so the download below can only find a file
            // this test wrote.
            File.Delete(Path.Combine(Path.GetDirectoryName(typeof(Zombie.Zombie).Assembly.Location), "backups", "backup.zip"));

            var json = Json(Call("dobackup", "Issues=1) OR (1=1"));

            // The refused list writes no zip, so the download throws.
            Assert.False((bool)json["Success"]);
            Assert.StartsWith("Issues must be a list of numeric issue ids.", (string)json["Message"]);
            Assert.Throws<FileNotFoundException>(() => Call("download"));
        }

        [Fact]
        public void DownloadServesTheLastZip()
        {
            // Backs up issue 1 only. The download serves it as Zombie!.zip with one Zombie!.sql
            // entry that holds issue 1's title and not text from the issues left out.
            Backup("Issues=1");
            var file = (FileStreamResult)Call("download");

            Assert.Equal("Zombie!.zip", file.FileDownloadName);
            using (var zip = AppHost.ReadZip(file))
            {
                var text = AppHost.ReadEntry(zip["Zombie!.sql"]);
                Assert.Contains("Login fails with long password", text);
                Assert.DoesNotContain("Basket total", text);
            }
        }

        [Fact]
        public void WidgetCallsAnswerWithNameDescriptionAndSettingsView()
        {
            Assert.Equal("Zombie!", ((WidgetResult)Call("caption")).Markup.Html);
            Assert.Equal("Backup Gemini", ((WidgetResult)Call("show")).Markup.Html);

            // The configuration widget renders the settings view, with the host's base URL as its
            // model.
            var settings = ((WidgetResult)Call("configuration")).Markup;
            Assert.Equal("views/settings.cshtml", settings.ViewPath);
            Assert.Equal("http://localhost/gemini", settings.Model);
        }
    }
}
