namespace Gemini.Tests
{
    using System;
    using System.DirectoryServices;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using GeminiHostExample;
    using Solvalix.Gemini;
    using Solvalix.Gemini.ActiveDirectory;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Infrastructure.TimerJobs;
    using Solvalix.Gemini.Models.Admin;
    using Xunit;

    /// <summary>
    /// The directory sync app's jobs in the example host (ActiveDirectoryData), against the slapd of
    /// scripts/ldap-start on 127.0.0.1 (LDAP_PORT, default 3890). Mono does not implement the
    /// LdapConnection the group read uses, nor has it the AccountManagement a member read uses: here a
    /// directory's groups cannot be read, and each member of a group read fails on its own.
    /// </summary>
    public class ActiveDirectoryTests
    {
        private readonly AppHost m_Host = new AppHost("http://localhost/gemini");

        public ActiveDirectoryTests()
        {
            ActiveDirectoryData.Load(m_Host);
        }

        private string State()
        {
            return ActiveDirectoryData.Describe(m_Host);
        }

        /// <summary>
        /// Runs the action and returns what it logged.
        /// </summary>
        private static string Logged(Action action)
        {
            var log = new StringWriter();
            var error = Console.Error;
            Console.SetError(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(error);
            }

            return log.ToString();
        }

        [Fact]
        public void RunStopsAtTheLicenceOfTheHost()
        {
            var before = State();

            Assert.Contains("No Active Directory License", Logged(() => Assert.False(new ActiveDirectory().Run(m_Host.IssueManager()))));
            Assert.Equal(before, State());
        }

        [Fact]
        public void SyncSkipsADirectoryWhoseGroupsCannotBeReadAndKeepsStoredGroups()
        {
            var before = State();

            var log = Logged(() => m_Host.SyncActiveDirectory(new ActiveDirectory()));

            Assert.Contains("Found 0 Active Directory groups", log);
            Assert.Equal(before, State());
        }

        [Fact]
        public void SyncWithNoDirectoryDropsEveryStoredGroup()
        {
            GeminiApp.Config.ActiveDirectoryConnectionString = string.Empty;

            m_Host.SyncActiveDirectory(new ActiveDirectory());

            Assert.Empty(m_Host.Context.ActiveDirectory.GetAll());
            Assert.Equal(2, m_Host.Context.ProjectGroups.Memberships.GetAll().Count);
        }

        [Fact]
        public void TestTriesTheFirstDirectoryAndPassesWithNone()
        {
            string log = null;
            GeminiApp.Config.ActiveDirectoryConnectionString += "||LDAP://127.0.0.1:1/dc=other";

            Logged(() => Assert.False(new ActiveDirectory().Test(m_Host.IssueManager(), out log)));
            Assert.Contains("GetActiveDirectoryGroups", log);

            GeminiApp.Config.ActiveDirectoryConnectionString = string.Empty;
            Assert.True(new ActiveDirectory().Test(m_Host.IssueManager(), out log));
            Assert.Empty(log);
        }

        [Fact]
        public void GetIntervalFallsBackToHourlyUntilAScheduleIsSaved()
        {
            var job = new ActiveDirectory();
            var store = m_Host.Context.GlobalConfigurationWidgetStore;

            Assert.Equal(60, job.GetInterval(store).IntervalInMinutes);
            job.SetInterval(store, new TimerJobSchedule());
            Assert.Equal(60, job.GetInterval(store).IntervalInMinutes);
            job.SetInterval(store, new TimerJobSchedule() { Cron = "0 2 * * *" });
            Assert.Equal("0 2 * * *", job.GetInterval(store).Cron);
        }

        [Fact]
        public void ProviderReadsPropertiesAndTheMembersOfTheNamedGroupOnly()
        {
            string connection, username, password;
            var provider = m_Host.Provider(out connection, out username, out password);
            var entry = new DirectoryEntry(connection.Replace("dc=example,dc=test", "cn=John Smith,cn=Users,dc=example,dc=test"), username, password);

            Assert.Equal("john.smith@example.test", provider.GetProperty(entry, "mail"));
            Assert.Equal("805306368", provider.GetProperty(entry, "sAMAccountType"));
            Assert.Equal(string.Empty, provider.GetProperty(entry, "logonHours"));

            // One failed member read (AccountManagement) per member: 3 in Developers, 1 in Support,
            // none for a name that is escaped rather than taken as a pattern.
            foreach (var group in new[] { Tuple.Create("Developers", 3), Tuple.Create("Support", 1), Tuple.Create("Dev*", 0), Tuple.Create("Nobody", 0) })
            {
                var users = new DisaledUsersDictionary();
                var reader = m_Host.Provider(out connection, out username, out password);
                var log = Logged(() => Assert.Empty(reader.GetActiveDirectoryUsersInGroup(connection, username, password, group.Item1, null, null, ref users)));

                Assert.Equal(group.Item2, Regex.Matches(log, "Could not load file or assembly .System.DirectoryServices.AccountManagement").Count);
                Assert.Equal(group.Item2 > 0, reader.HasCurrentException);
            }
        }

        [Fact]
        public void ListenerWritesTheReporterIntoMappedFieldsOnCreateAndUpdate()
        {
            HostData.Load(m_Host.Context);
            m_Host.Context.Projects.Get(1).TemplateId = 1;
            m_Host.Context.Issues.Create(new Issue() { Id = 5, ProjectId = 1, Title = "No reporter" });
            m_Host.SaveDirectoryMappings(new MappingData() { CustomField = "Reporter department", ADField = "department" }, new MappingData() { CustomField = "Not on the issue", ADField = "mail" });

            Assert.Equal("2", m_Host.BeforeIssueSaved(1, false, 1).CustomFields["Reporter department"].Entity.Data);
            Assert.Equal("3", m_Host.BeforeIssueSaved(5, true, 3).CustomFields["Reporter department"].Entity.Data);

            m_Host.SaveDirectoryMappings();
            Assert.Equal(string.Empty, m_Host.BeforeIssueSaved(1, false, 1).CustomFields["Reporter department"].Entity.Data);
        }
    }
}
