namespace GeminiHostExample
{
    using System;
    using System.Collections.Specialized;
    using System.DirectoryServices;
    using System.Linq;
    using Newtonsoft.Json;
    using Solvalix.Gemini;
    using Solvalix.Gemini.ActiveDirectory;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Extensibility.Events;
    using Solvalix.Gemini.Infrastructure.Managers;
    using Solvalix.Gemini.Infrastructure.TimerJobs;
    using Solvalix.Gemini.Models.Admin;

    /// <summary>
    /// The host's part for the directory sync app: its timer job, the directory reads of its provider
    /// and its issue plugin.
    /// </summary>
    public partial class AppHost
    {
        /// <summary>
        /// The job's manager for this host.
        /// </summary>
        public IssueManager IssueManager()
        {
            GeminiApp.Start(Cache, Context, UserContext);

            return new IssueManager(Cache, UserContext, Context);
        }

        /// <summary>
        /// The provider on the first directory of the host's settings.
        /// </summary>
        public ActiveDirectoryProvider Provider(out string connection, out string username, out string password)
        {
            var config = GeminiApp.Config;
            connection = config.ActiveDirectoryConnectionString.Split(new[] { "||" }, StringSplitOptions.None)[0];
            username = config.ActiveDirectoryUserName.Split(new[] { "||" }, StringSplitOptions.None)[0];
            password = config.ActiveDirectoryPassword.Split(new[] { "||" }, StringSplitOptions.None)[0];

            return new ActiveDirectoryProvider(new ActiveDirectory(), connection, username, password, config.ActiveDirectoryDomain, config.ActiveDirectoryValidateEmail, config.ActiveDirectoryValidateLogon);
        }

        /// <summary>
        /// The host calling the plugin before it stores issue issueId (created, or updated by the user
        /// userId): the issue's custom fields as the plugin leaves them.
        /// </summary>
        public Solvalix.Gemini.Commons.Dto.IssueDto BeforeIssueSaved(int issueId, bool update, int userId)
        {
            var manager = IssueManager();
            var listener = new EventListener();
            var args = new IssueDtoEventArgs() { Issue = manager.Convert(Context.Issues.Get(issueId)), User = Context.Users.Get(userId), Context = Context };

            return update ? listener.BeforeUpdateFull(args) : listener.BeforeCreateFull(args);
        }

        /// <summary>
        /// Stores the mapping widget's data and tells the apps, as the host does when it is saved.
        /// </summary>
        public void SaveDirectoryMappings(params MappingData[] mappings)
        {
            Context.GlobalConfigurationWidgetStore.Save("A7B35450-6490-42FA-BC61-4DE9EEA65162", new ADWidgetData() { Mappings = mappings.ToList() });
            GeminiEventDispatcher.Instance.Publish("ADWidgetDataUpdated", Context, null);
        }

        /// <summary>
        /// The example's urls for the directory sync app (see Program).
        /// </summary>
        public object CallActiveDirectory(string url, NameValueCollection form)
        {
            var job = new ActiveDirectory();
            string connection, username, password, log;

            switch (url)
            {
                case "timer":
                    return $"run: {job.Run(IssueManager())}";
                case "test":
                    return $"test: {job.Test(IssueManager(), out log)}\n{log}";
                case "interval":
                    if (form["minutes"] != null)
                    {
                        job.SetInterval(Context.GlobalConfigurationWidgetStore, new TimerJobSchedule(int.Parse(form["minutes"])));
                    }

                    return job.GetInterval(Context.GlobalConfigurationWidgetStore);
                case "groups":
                    return Provider(out connection, out username, out password).GetActiveDirectoryGroups(connection, username, password);
                case "members":
                    var users = new DisaledUsersDictionary();
                    var provider = Provider(out connection, out username, out password);
                    var found = provider.GetActiveDirectoryUsersInGroup(connection, username, password, form["group"], null, null, ref users);

                    return $"{JsonConvert.SerializeObject(found)}\nerror: {provider.HasCurrentException}";
                case "user":
                    return Provider(out connection, out username, out password).GetActiveDirectoryUser(connection, form["username"], form["password"]);
                case "property":
                    var entry = new DirectoryEntry($"LDAP://{new Uri(GeminiApp.Config.ActiveDirectoryConnectionString).Authority}/{form["dn"]}", GeminiApp.Config.ActiveDirectoryUserName, GeminiApp.Config.ActiveDirectoryPassword);

                    return Provider(out connection, out username, out password).GetProperty(entry, form["name"]);
                case "listener":
                    Context.Projects.Get(1).TemplateId = 1;
                    SaveDirectoryMappings(new MappingData() { CustomField = "Reporter department", ADField = "department" });

                    return BeforeIssueSaved(int.Parse(form["issue"]), form["update"] != null, UserContext.User.Entity.Id).CustomFields.Select(f => $"{f.Name}: {f.Entity.Data}");
            }

            throw new ArgumentException($"No url {url} for the directory sync app.", nameof(url));
        }
    }
}
