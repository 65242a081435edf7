/*
 * Runs the directory sync timer job against an LDAP test server and the example host with its
 * loaded directory data. Each test gets a new instance, so the constructor loads fresh data into a
 * new AppHost. Some tests capture what the job writes to Console.Error, and some snapshot the host
 * to prove nothing changed. Configuration under GeminiApp.Config is static, so a test that clears
 * the connection string changes it for the tests after it. The remaining tests cover the schedule
 * store, reading properties through the provider, and the listener that copies reporter details
 * into mapped custom fields.
 */
namespace Gemini.Tests
{
    using System;
    using System.DirectoryServices;
    using System.IO;
    using System.Linq;
    using System.Reflection;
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
    /// LdapConnection the group read and Test use, nor has it the AccountManagement a member read uses:
    /// those are not tested here.
    /// </summary>
    public class ActiveDirectoryTests
    {
        private readonly AppHost m_Host = new AppHost("http://localhost/gemini");

        public ActiveDirectoryTests()
        {
            ActiveDirectoryData.Load(m_Host);
        }

        /// <summary>
        /// A text snapshot of the host's directory data, compared before and after an action.
        /// </summary>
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
            // The previous writer is kept so the finally block can restore it, even when the
            // action throws, such as a failing Assert. Otherwise later output would still be
            // captured.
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

            // Run returns false and logs the missing licence; the unchanged snapshot shows no sync
            // happened.
            Assert.Contains("No Active Directory License", Logged(() => Assert.False(new ActiveDirectory().Run(m_Host.IssueManager()))));
            Assert.Equal(before, State());
        }

        [Fact]
        public void SyncWithNoDirectoryDropsEveryStoredGroup()
        {
            GeminiApp.Config.ActiveDirectoryConnectionString = string.Empty;

            // ProcessActiveDirectory, as Run calls it once its licence check has passed.
            var job = new ActiveDirectory();
            // Sets by reflection the issue manager that Run would otherwise set before calling
            // ProcessActiveDirectory.
            typeof(ActiveDirectory).GetField("_issueManager", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(job, m_Host.IssueManager());
            typeof(ActiveDirectory).GetMethod("ProcessActiveDirectory", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(job, null);

            // With an empty connection string, every stored directory group is removed; the
            // asserted membership count is what remains afterwards.
            Assert.Empty(m_Host.Context.ActiveDirectory.GetAll());
            Assert.Equal(2, m_Host.Context.ProjectGroups.Memberships.GetAll().Count);
        }

        [Fact]
        public void TestPassesWithNoDirectory()
        {
            string log;
            GeminiApp.Config.ActiveDirectoryConnectionString = string.Empty;
            // With no directory configured, Test succeeds and logs nothing.
            Assert.True(new ActiveDirectory().Test(m_Host.IssueManager(), out log));
            Assert.Empty(log);
        }

        [Fact]
        public void GetIntervalFallsBackToHourlyUntilAScheduleIsSaved()
        {
            var job = new ActiveDirectory();
            var store = m_Host.Context.GlobalConfigurationWidgetStore;

            // With nothing saved, the interval is 60 minutes; an empty schedule still counts as
            // unset.
            Assert.Equal(60, job.GetInterval(store).IntervalInMinutes);
            job.SetInterval(store, new TimerJobSchedule());
            Assert.Equal(60, job.GetInterval(store).IntervalInMinutes);
            job.SetInterval(store, new TimerJobSchedule() { Cron = "0 2 * * *" });
            Assert.Equal("0 2 * * *", job.GetInterval(store).Cron);
        }

        [Fact]
        public void ProviderReadsPropertiesAndLooksUpAUserByLogin()
        {
            string connection, username, password;
            var provider = m_Host.Provider(out connection, out username, out password);
            // The connection string must contain the base "dc=example,dc=test" for this replace to
            // point at the user's entry.
            var entry = new DirectoryEntry(connection.Replace("dc=example,dc=test", "cn=John Smith,cn=Users,dc=example,dc=test"), username, password);

            Assert.Equal("john.smith@example.test", provider.GetProperty(entry, "mail"));
            Assert.Equal("805306368", provider.GetProperty(entry, "sAMAccountType"));
            // An attribute the entry lacks reads as an empty string, not null.
            Assert.Equal(string.Empty, provider.GetProperty(entry, "logonHours"));

            var user = provider.GetActiveDirectoryUser(connection, "jsmith", null);
            Assert.Equal("jsmith John Smith john.smith@example.test", $"{user.UserName} {user.FirstName} {user.Surname} {user.EmailAddress}");
            // A login containing a wildcard returns null rather than a matching user.
            Assert.Null(provider.GetActiveDirectoryUser(connection, "j*", null));
        }

        [Fact]
        public void ListenerWritesTheReporterIntoMappedFieldsOnCreateAndUpdate()
        {
            HostData.Load(m_Host.Context);
            m_Host.Context.Projects.Get(1).TemplateId = 1;
            m_Host.Context.Issues.Create(new Issue() { Id = 5, ProjectId = 1, Title = "No reporter" });
            // One mapping targets a custom field on the issue and one targets a field the issue
            // lacks.
            m_Host.SaveDirectoryMappings(new MappingData() { CustomField = "Reporter department", ADField = "department" }, new MappingData() { CustomField = "Not on the issue", ADField = "mail" });

            Assert.Equal("2", m_Host.BeforeIssueSaved(1, false, 1).CustomFields["Reporter department"].Entity.Data);
            Assert.Equal("3", m_Host.BeforeIssueSaved(5, true, 3).CustomFields["Reporter department"].Entity.Data);

            // Saving with no mappings leaves the mapped field empty on the next save.
            m_Host.SaveDirectoryMappings();
            Assert.Equal(string.Empty, m_Host.BeforeIssueSaved(1, false, 1).CustomFields["Reporter department"].Entity.Data);
        }
    }
}
