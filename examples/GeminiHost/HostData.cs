namespace GeminiHostExample
{
    using System;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Extensibility;
    using Solvalix.Gemini.Infrastructure;

    /// <summary>
    /// The host's data for the example: the host's tables are made anew with two projects, two
    /// users, four issues (one closed) and three comments, and the host's repositories hold the
    /// same projects and issues.
    /// </summary>
    public static class HostData
    {
        public static void Load(GeminiContext context)
        {
            var sql = SQLService.Instance;
            sql.InstallSchema();
            sql.ExecuteQuery("TRUNCATE gemini_issuecomments, gemini_issues, gemini_users, gemini_projects RESTART IDENTITY CASCADE");

            foreach (var project in new[] { new Project() { Id = 1, Code = "WEB", Name = "Web shop" }, new Project() { Id = 2, Code = "OPS", Name = "Operations" } })
            {
                context.Projects.Create(project);
                sql.ExecuteQuery("INSERT INTO gemini_projects (projectid, projectcode, projectname) VALUES (@Id, @Code, @Name)", project);
            }

            sql.ExecuteQuery(@"INSERT INTO gemini_users (userid, username, firstname, surname, emailaddress) VALUES
                (1, 'admin', 'Ada', 'Byron', 'ada@shop.test'), (2, 'jdoe', 'John', 'Doe', 'john.doe@shop.test')");

            var created = new DateTime(2024, 3, 1, 9, 0, 0);
            var issues = new[]
            {
                new Issue() { Id = 1, ProjectId = 1, Title = "Login fails with long password", Description = "Passwords over 64 characters are refused.", ReportedBy = 2 },
                new Issue() { Id = 2, ProjectId = 1, Title = "Basket total ignores discount", Description = "Line 'A' and \"B\"\nboth full price.", ReportedBy = 1 },
                new Issue() { Id = 3, ProjectId = 2, Title = "Nightly login audit job stops", Description = null, ReportedBy = 2, Closed = created.AddDays(6) },
                new Issue() { Id = 4, ProjectId = 2, Title = "Disk alert on db01", Description = "Usage at 91%.", ReportedBy = 1 }
            };

            foreach (var issue in issues)
            {
                issue.Created = issue.Revised = created.AddDays(issue.Id);
                context.Issues.Create(issue);
                sql.ExecuteQuery(@"INSERT INTO gemini_issues (issueid, projectid, title, description, reportedby, created, revised, closed)
                    VALUES (@Id, @ProjectId, @Title, @Description, @ReportedBy, @Created, @Revised, @Closed)", issue);
            }

            sql.ExecuteQuery(@"INSERT INTO gemini_issuecomments (userid, issueid, projectid, comment, username) VALUES
                (1, 1, 1, 'Seen with 65 characters.', 'admin'), (2, 2, 1, 'Only with coupon codes.', 'jdoe'), (1, 4, 2, 'Cleaned logs.', 'admin')");
        }
    }
}
