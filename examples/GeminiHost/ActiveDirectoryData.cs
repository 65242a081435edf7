namespace GeminiHostExample
{
    using System;
    using System.Linq;
    using Newtonsoft.Json;
    using Solvalix.Gemini;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Models.Admin;

    /// <summary>
    /// The host's data for the directory sync app, on top of HostData.Load: the directory settings (the
    /// slapd of scripts/ldap-start on 127.0.0.1, port LDAP_PORT or 3890; domain EXAMPLE);
    /// users admin (1), jdoe (2), EXAMPLE\mjones (3, in Support), EXAMPLE\bgone (4, active here, disabled in
    /// the directory) and EXAMPLE\exemployee (5, in Developers, in no directory group); project groups
    /// Developers (1) and Support (2) mapped from the stored directory groups Developers (1) and Support
    /// (2); the stored group Retired (3), gone from the directory; the lookup field "Reporter department"
    /// (1) of project template 1, filled from the directory attribute department.
    /// </summary>
    public static class ActiveDirectoryData
    {
        public const string AppGuid = "A7B35450-6490-42FA-BC61-4DE9EEA65162";

        /// <summary>
        /// The directory: the suffix of scripts/ldap/directory.ldif on the local slapd.
        /// </summary>
        public static string Connection
        {
            get { return $"LDAP://127.0.0.1:{Environment.GetEnvironmentVariable("LDAP_PORT") ?? "3890"}/dc=example,dc=test"; }
        }

        public static void Load(AppHost host)
        {
            var context = host.Context;
            GeminiApp.Config = new GeminiConfiguration()
            {
                Url = host.UserContext.Url, SyncWithActiveDirectory = true, ActiveDirectoryConnectionString = Connection,
                ActiveDirectoryUserName = "cn=admin,dc=example,dc=test", ActiveDirectoryPassword = "secret", ActiveDirectoryDomain = "EXAMPLE",
                ActiveDirectoryAddNewUsers = true, DefaultCultureName = "en-US", DefaultCulture = "en-US"
            };

            HostData.LoadUsers(host);
            context.Users.Create(new User() { Id = 3, Username = "EXAMPLE\\mjones", Firstname = "Mary", Surname = "Jones" });
            context.Users.Create(new User() { Id = 4, Username = "EXAMPLE\\bgone", Firstname = "Bob", Surname = "Gone" });
            context.Users.Create(new User() { Id = 5, Username = "EXAMPLE\\exemployee", Firstname = "Eve", Surname = "Former" });

            context.ProjectGroups.Create(new ProjectGroup() { Id = 1, Name = "Developers" });
            context.ProjectGroups.Create(new ProjectGroup() { Id = 2, Name = "Support" });
            context.ProjectGroups.Memberships.Create(new ProjectGroupMembership() { ProjectGroupId = 1, UserId = 5 });
            context.ProjectGroups.Memberships.Create(new ProjectGroupMembership() { ProjectGroupId = 2, UserId = 3 });
            foreach (var name in new[] { "Developers", "Support", "Retired" })
            {
                context.ActiveDirectory.Create(new ActiveDirectoryGroup() { Name = name });
            }

            context.ProjectGroups.Mappings.Create(new ActiveDirectoryGroupMapping() { ADGroupId = 1, ProjectGroupId = 1 });
            context.ProjectGroups.Mappings.Create(new ActiveDirectoryGroupMapping() { ADGroupId = 2, ProjectGroupId = 2 });

            context.CustomFields.Create(new CustomField() { Name = "Reporter department", Type = "C", TemplateId = 1, LookupName = "directory_department", LookupValueField = "userid", LookupTextField = "department" });
            context.GlobalConfigurationWidgetStore.Save(AppGuid, new ADWidgetData() { Mappings = { new MappingData() { CustomField = "Reporter department", ADField = "department" } } });
        }

        /// <summary>
        /// What the sync leaves: the stored directory groups, the users, the memberships and the lookup rows.
        /// </summary>
        public static string Describe(AppHost host)
        {
            var context = host.Context;
            var field = context.CustomFields.GetAll()[0];

            return JsonConvert.SerializeObject(new
            {
                Groups = context.ActiveDirectory.GetAll().Select(g => g.Name),
                Users = context.Users.GetAll().Select(u => $"{u.Id} {u.Username}{(u.Active ? string.Empty : " (disabled)")}"),
                Memberships = context.ProjectGroups.Memberships.GetAll().Select(m => $"{context.ProjectGroups.Get(m.ProjectGroupId).Name}: {context.Users.Get(m.UserId).Username}"),
                Lookup = context.CustomFields.LoadLookup(field).Select(l => $"{l.Key}={l.Value}")
            }, Formatting.Indented);
        }
    }
}
