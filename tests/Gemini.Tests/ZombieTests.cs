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
    using Solvalix.Gemini.Extensibility;
    using Solvalix.Gemini.Extensibility.Apps;
    using Xunit;

    /// <summary>
    /// Zombie's jobs through its controller, on the example host's data: projects WEB (1) and OPS (2),
    /// users admin (ada@shop.test) and jdoe, issues 1-4 (3 closed), comments on issues 1, 2 and 4.
    /// </summary>
    public class ZombieTests
    {
        private const string HostRows = @"SELECT concat((SELECT json_agg(p ORDER BY projectid) FROM gemini_projects p), (SELECT json_agg(u ORDER BY userid) FROM gemini_users u),
            (SELECT json_agg(i ORDER BY issueid) FROM gemini_issues i), (SELECT json_agg(c ORDER BY commentid) FROM gemini_issuecomments c))";

        private readonly AppHost m_Host = new AppHost("http://localhost/gemini");

        public ZombieTests()
        {
            HostData.Load(m_Host.Context);
        }

        private object Call(string url, params string[] form)
        {
            var values = new NameValueCollection();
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
            var found = Json(Call("getissues", "term=LOGIN"))["Result"];

            Assert.Equal(new[] { "WEB-1 - Login fails with long password", "OPS-3 - Nightly login audit job stops" }, found.Select(i => (string)i["ItemText"]));
            Assert.Equal(new[] { 1, 3 }, found.Select(i => (int)i["ItemId"]));
            Assert.Equal(new[] { 4 }, Json(Call("getissues", "term=ops-4"))["Result"].Select(i => (int)i["ItemId"]));
        }

        [Fact]
        public void BackupOfAllReplaysTheHostTables()
        {
            var lines = Backup();
            var before = SQLService.Instance.RunQuery<string>(HostRows).Single();

            Assert.Equal(2 + 2 + 4 + 3, lines.Length);
            Assert.All(lines, l => Assert.StartsWith("INSERT INTO gemini_", l));
            Assert.Contains(lines, l => l.Contains("ada@shop.test"));

            SQLService.Instance.ExecuteQuery("TRUNCATE gemini_issuecomments, gemini_issues, gemini_users, gemini_projects CASCADE");
            SQLService.Instance.ExecuteQuery(string.Join("\n", lines));

            Assert.Equal(before, SQLService.Instance.RunQuery<string>(HostRows).Single());
        }

        [Fact]
        public void BackupOfChosenIssuesAnonymized()
        {
            var lines = Backup("Issues=2, 4", "Anonymize=true");

            Assert.Equal(new[] { "2", "4" }, IssueIds(lines, "gemini_issues"));
            Assert.Equal(new[] { "2", "4" }, IssueIds(lines, "gemini_issuecomments"));
            Assert.DoesNotContain(lines, l => l.Contains("ada@shop.test") || l.Contains("Byron") || l.Contains("jdoe"));
            Assert.Contains(lines, l => l.Contains("\"username\":\"user2\"") && l.Contains("user2@example.invalid"));
        }

        /// <summary>
        /// The issue ids in the backup lines of the table.
        /// </summary>
        private static string[] IssueIds(string[] lines, string table)
        {
            return lines.Where(l => l.StartsWith($"INSERT INTO {table} ")).Select(l => Regex.Match(l, "\"issueid\":(\\d+)").Groups[1].Value).ToArray();
        }

        [Fact]
        public void BackupRefusesListWithMoreThanIds()
        {
            File.Delete(Path.Combine(Path.GetDirectoryName(typeof(Zombie.Zombie).Assembly.Location), "backups", "backup.zip"));

            var json = Json(Call("dobackup", "Issues=1) OR (1=1"));

            Assert.False((bool)json["Success"]);
            Assert.StartsWith("Issues must be a list of numeric issue ids.", (string)json["Message"]);
            Assert.Throws<FileNotFoundException>(() => Call("download"));
        }

        [Fact]
        public void DownloadServesTheLastZip()
        {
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

            var settings = ((WidgetResult)Call("configuration")).Markup;
            Assert.Equal("views/settings.cshtml", settings.ViewPath);
            Assert.Equal("http://localhost/gemini", settings.Model);
        }
    }
}
