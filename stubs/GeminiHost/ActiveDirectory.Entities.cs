// Stands in for the Gemini host's API: the records and settings the directory sync app (ActiveDirectory)
// reads and writes: users' directory fields, project groups and their memberships, stored directory
// groups and their mappings, custom-field lookup rows, the mapping widget's data and the directory settings.
namespace Solvalix.Gemini.Commons.Entity
{
    using global::System;
    using global::System.Collections.Generic;

    public partial class User
    {
        /// <summary>
        /// Whether the user may sign in; a user is active until disabled.
        /// </summary>
        public bool Active { get; set; } = true;

        /// <summary>
        /// The user's culture name (dates and numbers).
        /// </summary>
        public string Culture { get; set; }

        /// <summary>
        /// The security id of the user's directory account.
        /// </summary>
        public string ADFSSID { get; set; }
    }

    /// <summary>
    /// A group of users that is given rights in projects.
    /// </summary>
    public partial class ProjectGroup
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A user's membership of a project group, for one project or (ProjectId null) for all.
    /// </summary>
    public partial class ProjectGroupMembership
    {
        public int Id { get; set; }

        public int ProjectGroupId { get; set; }

        public int UserId { get; set; }

        public int? ProjectId { get; set; }
    }

    /// <summary>
    /// A directory group the host knows by name.
    /// </summary>
    public partial class ActiveDirectoryGroup
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A directory group whose members make up a project group, and when it was last synced.
    /// </summary>
    public partial class ActiveDirectoryGroupMapping
    {
        public int Id { get; set; }

        public int ADGroupId { get; set; }

        public int ProjectGroupId { get; set; }

        public DateTime? LastSyncDate { get; set; }
    }

    /// <summary>
    /// One row of a lookup custom field's list: the value stored (Key) and the text shown (Value).
    /// </summary>
    public partial class CustomFieldLookupData
    {
        public int? ProjectId { get; set; }

        public string Key { get; set; }

        public string Value { get; set; }
    }

    public partial class CustomField
    {
        /// <summary>
        /// The lookup rows loaded for the field (CustomFields.LoadLookup).
        /// </summary>
        public List<CustomFieldLookupData> LookupData { get; set; } = new List<CustomFieldLookupData>();
    }

    public partial class GeminiConfiguration
    {
        /// <summary>
        /// Whether the directory sync job syncs.
        /// </summary>
        public bool SyncWithActiveDirectory { get; set; }

        /// <summary>
        /// The directories, "||"-separated, e.g. "LDAP://dc1.corp.test:389/DC=corp,DC=test".
        /// </summary>
        public string ActiveDirectoryConnectionString { get; set; } = string.Empty;

        /// <summary>
        /// The accounts to read each directory with, "||"-separated by position.
        /// </summary>
        public string ActiveDirectoryUserName { get; set; } = string.Empty;

        /// <summary>
        /// Their passwords, "||"-separated by position.
        /// </summary>
        public string ActiveDirectoryPassword { get; set; } = string.Empty;

        /// <summary>
        /// The directories' domain names, "||"-separated by position; empty to read them from the directory.
        /// </summary>
        public string ActiveDirectoryDomain { get; set; }

        /// <summary>
        /// Whether only directory users with an e-mail address are synced.
        /// </summary>
        public bool ActiveDirectoryValidateEmail { get; set; }

        /// <summary>
        /// Whether only directory users who have logged on are synced.
        /// </summary>
        public bool ActiveDirectoryValidateLogon { get; set; }

        /// <summary>
        /// Whether directory users unknown to the host become users.
        /// </summary>
        public bool ActiveDirectoryAddNewUsers { get; set; }

        /// <summary>
        /// The language new users get.
        /// </summary>
        public string DefaultCultureName { get; set; }

        /// <summary>
        /// The culture new users get.
        /// </summary>
        public string DefaultCulture { get; set; }
    }
}

namespace Solvalix.Foundation.Commons.Entity
{
    /// <summary>
    /// Two values carried together.
    /// </summary>
    public partial class PairBag<TFirst, TSecond>
    {
        public TFirst First { get; set; }

        public TSecond Second { get; set; }
    }
}

namespace Solvalix.Gemini.Models.Admin
{
    using global::System.Collections.Generic;

    /// <summary>
    /// The directory mapping widget's data: which directory attribute fills which custom field.
    /// </summary>
    public partial class ADWidgetData
    {
        public List<MappingData> Mappings { get; set; } = new List<MappingData>();
    }

    /// <summary>
    /// One mapping: the custom field's name and the directory attribute, e.g. "Department" and "department".
    /// </summary>
    public partial class MappingData
    {
        public string CustomField { get; set; }

        public string ADField { get; set; }
    }
}

namespace Solvalix.Gemini.Commons.Dto
{
    using global::System.Collections.Generic;
    using Solvalix.Gemini.Commons.Entity;

    public partial class UserDto
    {
        /// <summary>
        /// The project groups the user is a member of.
        /// </summary>
        public List<ProjectGroup> ProjectGroups { get; set; } = new List<ProjectGroup>();
    }

    public partial class UserContext
    {
        /// <summary>
        /// The host's settings.
        /// </summary>
        public GeminiConfiguration Config
        {
            get { return GeminiApp.Config; }
        }
    }
}
