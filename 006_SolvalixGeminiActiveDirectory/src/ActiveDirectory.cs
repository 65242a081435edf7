/*
 * Runs as a scheduled job that mirrors Active Directory groups and their members into the
 * application's stored groups, users and project-group memberships. Run checks the license and the
 * sync setting, stores the issue manager in a field and calls ProcessActiveDirectory, which walks
 * each configured connection in turn. For each connection it first calls SyncGroups, which records
 * every directory group name in the shared _allADGroups list and creates stored groups for new
 * names. It then uses the active group mappings to create, enable, disable and update users, add
 * memberships, copy mapped attributes into custom field lookup rows and queue membership removals.
 * Removals wait until all mappings of a connection are handled, and stored groups missing from
 * every directory listing are deleted only when every connection's group sync succeeded.
 */
using Solvalix.Foundation.Commons;
using Solvalix.Foundation.Commons.Core;
using Solvalix.Foundation.Commons.Entity;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Commons;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Commons.Entity.Security;
using Solvalix.Gemini.Commons.System;
using Solvalix.Gemini.Contracts.Business;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure.Managers;
using Solvalix.Gemini.Infrastructure.TimerJobs;
using Solvalix.Gemini.Models.Admin;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solvalix.Gemini.ActiveDirectory
{
    /// <summary>
    /// Active Directory job for synchronizing users and groups
    /// to an on-site Microsoft Active Directory server.
    /// </summary>
    [AppName("Active Directory")]
    [AppDescription("Synchronizes Gemini groups and users with Active Directory groups and users")]
    [AppGuid("A7B35450-6490-42FA-BC61-4DE9EEA65162")]
    [AppType(AppTypeEnum.TimerJob)]
    public class ActiveDirectory : TimerJob
    {
        /// <summary>
        /// Set by Run or Test before any sync work; ProcessActiveDirectory and SyncGroups read
        /// configuration and data access through it, so they must not be called before one of those
        /// entry points.
        /// </summary>
        private IssueManager _issueManager;
        /// <summary>
        /// Names of every group returned by the directory across all connections in one run.
        /// ProcessActiveDirectory resets it, SyncGroups appends to it for each connection, and the
        /// final cleanup deletes stored groups whose names are not in it.
        /// </summary>
        private List<string> _allADGroups;

        /// <summary>
        /// Process Active Directory synchronously.
        /// </summary>
        private void ProcessActiveDirectory()
        {
            // Connection strings, user names, passwords and domains are parallel lists separated
            // by "||" and matched by position. With connection strings "A||B" and user names "u1",
            // connection B gets an empty user name. Empty slots are dropped by RemoveEmptyEntries
            // rather than kept, so "u1||||u3" yields two entries and u3 pairs with the second
            // connection.
            string[] connStrings = _issueManager.UserContext.Config.ActiveDirectoryConnectionString.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            string[] userNames = _issueManager.UserContext.Config.ActiveDirectoryUserName.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            string[] passwords = _issueManager.UserContext.Config.ActiveDirectoryPassword.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            string domain = _issueManager.UserContext.Config.ActiveDirectoryDomain;
            bool validateEmail = _issueManager.UserContext.Config.ActiveDirectoryValidateEmail;
            bool validateLogon = _issueManager.UserContext.Config.ActiveDirectoryValidateLogon;
            // The domain setting is optional; without it every connection gets a null domain.
            string[] domains = domain.HasValue() ? domain.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries) : new string[0];

            UserManager userManager = new UserManager(_issueManager);
            ProjectGroupManager projectGroupManager = new ProjectGroupManager(_issueManager);
            // Field mappings are read from the widget data stored under this job's AppGuid.
            GlobalConfigurationWidgetData<ADWidgetData> data = _issueManager.GeminiContext.GlobalConfigurationWidgetStore.Get<ADWidgetData>(AppGuid);
            List<CustomFieldDto> customFields = new List<CustomFieldDto>();
            // Custom fields are loaded only when at least one mapping exists. Otherwise data is
            // set to null, which turns off the whole custom field step: addCustomFieldInfo stays
            // null and the check before the lookup-row writes fails.
            if (data != null && data.Value != null && data.Value.Mappings != null && data.Value.Mappings.Count > 0)
            {
                customFields = new CustomFieldManager(_issueManager).GetAll();
            }
            else
            {
                data = null;
            }

            _allADGroups = new List<string>();
            bool success = true;
            for (int i = 0; i < connStrings.Length; i++)
            {
                Dictionary<string, Dictionary<string, string>> addCustomFieldInfo = data == null ? null : new Dictionary<string, Dictionary<string, string>>();
                List<CustomFieldDto> newMappings = new List<CustomFieldDto>();
                if (addCustomFieldInfo != null)
                {
                    foreach (var map in data.Value.Mappings)
                    {
                        // Several mappings may name the same custom field, and it is loaded only
                        // once. Names with no matching custom field are skipped.
                        if (newMappings.Find(c => c.Entity.Name.Equals(map.CustomField, StringComparison.InvariantCultureIgnoreCase)) == null)
                        {
                            var field = customFields.Find(c => c.Entity.Name.Equals(map.CustomField, StringComparison.InvariantCultureIgnoreCase));
                            if (field != null)
                            {
                                field = new CustomFieldDto(field);
                                // Lookup rows are reloaded on each connection pass, so rows
                                // inserted by an earlier pass are seen and only changed values are
                                // written.
                                field.Entity.LookupData = _issueManager.GeminiContext.CustomFields.LoadLookup(field.Entity);
                                newMappings.Add(field);
                            }
                        }
                    }
                }

                string connectionString = connStrings[i];
                string username = string.Empty;
                string password = string.Empty;
                string dom = null;
                if (i < userNames.Length)
                {
                    username = userNames[i];
                }
                if (i < passwords.Length)
                {
                    password = passwords[i];
                }
                if (i < domains.Length)
                {
                    dom = domains[i];
                }
                
                // A failed group sync skips every user step for this connection and sets success
                // to false. That stops the stale-group deletion at the end, since _allADGroups
                // would lack this connection's groups.
                if (!SyncGroups(connectionString, username, password, dom, validateEmail, validateLogon))
                {
                    success = false;
                    continue;
                }

                // get users for each mapping and sync them
                ActiveDirectoryProvider provider = new ActiveDirectoryProvider(this, connectionString, username, password, dom, validateEmail, validateLogon);


                // license checking
                bool canAddNewUsers = false;
                // New users and re-enabled users both count against MaxUsersAllowed. With a limit
                // of 10 and 9 active users, canAddNewUsers starts true; after one creation
                // userCount is 10 and it turns false. A personal license, or AddNewUsers being
                // off, leaves it false from the start.
                LicenseSummary licenseSummary = GeminiApp.LicenseSummary;
                int userCount = 0;

                if (_issueManager.UserContext.Config.ActiveDirectoryAddNewUsers && !licenseSummary.IsGeminiPersonal())
                {
                    userCount = userManager.GetActiveUserCount();
                    canAddNewUsers = userCount < licenseSummary.MaxUsersAllowed;
                }

                // Read fresh for each connection, so users created by an earlier connection are
                // found as existing. New users are also appended here so that later mappings in
                // the same pass do not create them again.
                List<UserDto> alllUsers = userManager.GetAll();
                List<ActiveDirectoryUser> allActiveDirectoryUsers = new List<ActiveDirectoryUser>();

                //cache all mappings
                var adMappings = new List<ActiveDirectoryGroupMapping>();
                // cache
                var adGroups = _issueManager.GeminiContext.ActiveDirectory.GetAll();
                // adGroups is read after SyncGroups, so groups it just created are included. If
                // reading the mappings fails, the list stays empty and this connection adds,
                // enables, disables and removes nothing.
                try
                {
                    adMappings = _issueManager.GeminiContext.ProjectGroups.GetActiveGroupMappings();
                }
                catch (Exception exc)
                {
                    LogDebugMessage("No mappings for Active Directory groups");
                    LogDebugMessage(exc.Message);
                }

                // Splits the loaded users into disabled and active lists for the provider, which
                // gets the object by ref. Afterwards only its UsersToDisable and UsersToEnable
                // lists are read here.
                var disabledUsersDictionary = new DisaledUsersDictionary();
                disabledUsersDictionary.DisabledUsers = alllUsers.FindAll(u => !u.Entity.Active);
                disabledUsersDictionary.ActiveUsers = alllUsers.FindAll(u => u.Entity.Active);

                foreach (var adMapping in adMappings)
                {
                    provider.ClearGroupSeen();
                    // Each mapping's ADGroupId must match a stored group; otherwise Find returns
                    // null and reading Name throws. Users from all mapped groups are gathered into
                    // one list, each tagged with the GroupName it was found under. Distinct relies
                    // on ActiveDirectoryUser's own equality.
                    allActiveDirectoryUsers.AddRange(provider.GetActiveDirectoryUsersInGroup(connectionString, username, password,
                        adGroups.Find(g => g.Id == adMapping.ADGroupId).Name, addCustomFieldInfo, data, ref disabledUsersDictionary));
                }
                //remove duplicate users in the AD
                allActiveDirectoryUsers = allActiveDirectoryUsers.Distinct().ToList();

                if (disabledUsersDictionary.UsersToDisable.Count > 0)
                {
                    disabledUsersDictionary.UsersToDisable = disabledUsersDictionary.UsersToDisable.Distinct().ToList();
                    foreach (var userToDisable in disabledUsersDictionary.UsersToDisable)
                    {
                        {
                            var currentADUsername = userToDisable.DomainName + "\\" + userToDisable.UserName;
                            UserDto toDisableUser = alllUsers.Find(c => c.Entity.Username.Equals(currentADUsername, StringComparison.InvariantCultureIgnoreCase));
                            if (toDisableUser != null && toDisableUser.Entity.Active)
                            {
                                toDisableUser.Entity.Active = false;
                                userManager.Update(toDisableUser.Entity);
                            }
                        }
                    }
                }

                if (disabledUsersDictionary.UsersToEnable.Count > 0)
                {
                    disabledUsersDictionary.UsersToEnable = disabledUsersDictionary.UsersToEnable.Distinct().ToList();
                    foreach (var userToEnable in disabledUsersDictionary.UsersToEnable)
                    {
                        // Re-enabling needs license room just as creation does. Each pass raises
                        // userCount by one, and once the limit is reached the remaining users stay
                        // disabled.
                        if (canAddNewUsers)
                        {
                            {
                                userCount++;
                                canAddNewUsers = userCount < licenseSummary.MaxUsersAllowed;

                                var currentADUsername = userToEnable.DomainName + "\\" + userToEnable.UserName;
                                UserDto toEnableUser = alllUsers.Find(c => c.Entity.Username.Equals(currentADUsername, StringComparison.InvariantCultureIgnoreCase));
                                if (toEnableUser != null && !toEnableUser.Entity.Active)
                                {
                                    toEnableUser.Entity.Active = true;
                                    userManager.Update(toEnableUser.Entity);
                                }
                            }
                        }
                    }
                }
                // Keyed by project group id, because several directory groups can map to one
                // project group. First collects the directory members found for the group; Second
                // collects local members missing from one mapping's directory group. Removals wait
                // until all mappings are done, so a user kept by any mapping is not removed.
                Dictionary<int, PairBag<List<ActiveDirectoryUser>, List<UserDto>>> groupsToRemove = new Dictionary<int, PairBag<List<ActiveDirectoryUser>, List<UserDto>>>();

                //sync valid users all groups
                foreach (var adMapping in adMappings)
                {
                    var projectGroup = projectGroupManager.Get(adMapping.ProjectGroupId);

                    // Tracks users given a membership in this project group during this mapping,
                    // so the same user is not added twice and Add never sees a duplicate key.
                    Dictionary<int,bool> seenUserIds = new Dictionary<int, bool>();
                    foreach (var user in allActiveDirectoryUsers.Where(c => c.GroupName == adGroups.Find(g => g.Id == adMapping.ADGroupId).Name).ToList())
                    {
                        {
                            var currentADUsername =  user.DomainName + "\\" + user.UserName;
                            int userId = 0;
                            // get user from existing user list
                            if (alllUsers.Where(c => string.Compare(c.Entity.Username,currentADUsername,true)==0).Count() == 0)
                            {
                                //create user
                                if (_issueManager.UserContext.Config.ActiveDirectoryAddNewUsers)
                                {
                                    // A new user is created only when AddNewUsers is on and the
                                    // license has room. Otherwise userId stays 0 and the custom
                                    // field step below is skipped for this user.
                                    if (canAddNewUsers)
                                    {
                                        User newUser = new User();
                                        newUser.Username = currentADUsername;
                                        newUser.Email = user.EmailAddress;
                                        newUser.Firstname = user.FirstName;
                                        newUser.Surname = user.Surname;
                                        newUser.Language = _issueManager.UserContext.Config.DefaultCultureName;
                                        newUser.Culture = _issueManager.UserContext.Config.DefaultCulture;
                                        newUser.ADFSSID = user.SID;
                                        UserDto newUserDto = userManager.Create(newUser);
                                        userId = newUserDto.Entity.Id;
                                        userCount++;
                                        canAddNewUsers = userCount < licenseSummary.MaxUsersAllowed;
                                        //add new user to all groups it is a member of
                                        ProjectGroupMembership pgm = new ProjectGroupMembership();
                                        // The membership carries no project id, only the project
                                        // group.
                                        pgm.ProjectId = null;
                                        pgm.ProjectGroupId = projectGroup.Id;
                                        pgm.UserId = newUserDto.Entity.Id;
                                        projectGroupManager.CreateMembership(pgm);
                                        // Appending the new user lets the next mapping in this
                                        // pass treat it as existing instead of creating it again.
                                        alllUsers.Add(newUserDto);
                                        seenUserIds.Add(newUserDto.Entity.Id, true);
                                        LogDebugMessage("New user added from Active Directory - " + newUserDto.Entity.Username);
                                    }
                                }
                            } else  // update the exisiting user if necessary
                            {
                                UserDto existingUserDto = alllUsers.Where(c => string.Compare(c.Entity.Username, currentADUsername, true) == 0)
                                                        .FirstOrDefault<UserDto>();
                                if (existingUserDto != null)
                                {
                                    // The stored SID is refreshed whenever the directory reports a
                                    // different one.
                                    if (existingUserDto.Entity.ADFSSID != user.SID)
                                    {
                                        existingUserDto.Entity.ADFSSID = user.SID;
                                        userManager.Update(existingUserDto.Entity);
                                    }

                                    // Existing memberships come from the ProjectGroups loaded with
                                    // the user list at the start of this connection, so a
                                    // membership already present there is not created again.
                                    if (!seenUserIds.ContainsKey(existingUserDto.Entity.Id))
                                    {
                                        // this user is not in the group we are trying to add
                                        if (existingUserDto.ProjectGroups.Count(c => c.Id == projectGroup.Id) == 0)
                                        {
                                            //add new user to all groups it is a member of
                                            ProjectGroupMembership pgm = new ProjectGroupMembership();
                                            pgm.ProjectId = null;
                                            pgm.ProjectGroupId = projectGroup.Id;
                                            pgm.UserId = existingUserDto.Entity.Id;
                                            projectGroupManager.CreateMembership(pgm);
                                            seenUserIds.Add(existingUserDto.Entity.Id, true);
                                        }
                                    }
                                    userId = existingUserDto.Entity.Id;
                                }
                            }
                            // Runs only for users that were created or matched. Each mapped value
                            // is stored as a lookup row keyed by the user id string. A missing row
                            // is inserted and also added to the cached LookupData. An existing row
                            // is updated only when the value differs ignoring case, so a stored
                            // "Sales" and a directory value of "sales" cause no write.
                            if (userId != 0 && addCustomFieldInfo != null)
                            {
                                try
                                {
                                    if (addCustomFieldInfo.ContainsKey(currentADUsername.ToLower()))
                                    {
                                        var fields = addCustomFieldInfo[currentADUsername.ToLower()];
                                        foreach (var fieldValue in fields)
                                        {
                                            CustomFieldDto field = newMappings.Find(c => c.Entity.Name.Equals(fieldValue.Key, StringComparison.InvariantCultureIgnoreCase));
                                            if (field != null)
                                            {
                                                var lookupValue = field.Entity.LookupData.Find(c => c.Key.Equals(userId.ToString()));
                                                if (lookupValue == null)
                                                {
                                                    _issueManager.GeminiContext.CustomFields.InsertCustomFieldLookupRow(
                                                        field.Entity, userId.ToString(), null, fieldValue.Value, null);
                                                    field.Entity.LookupData.Add(new CustomFieldLookupData()
                                                    {
                                                        ProjectId = null,
                                                        Key = userId.ToString(),
                                                        Value = fieldValue.Value
                                                    });
                                                }
                                                else if (!lookupValue.Value.Equals(fieldValue.Value, StringComparison.InvariantCultureIgnoreCase))
                                                {
                                                    _issueManager.GeminiContext.CustomFields.UpdateCustomFieldLookupRow(field.Entity, userId.ToString(), field.Entity.LookupTextField, fieldValue.Value);
                                                    lookupValue.Value = fieldValue.Value;
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception exc)
                                {
                                    // A custom field failure is logged and does not stop the sync
                                    // of the remaining users.
                                    LogException(exc);
                                }
                            }
                        }

                    }
                    //Process group removals in this loop
                    {
                        //filter out users in the AD that are not valid for this domain

                        List<ActiveDirectoryUser> adUsersInGroup = allActiveDirectoryUsers.Where(c => string.Compare(c.GroupName, adGroups.Find(g => g.Id == adMapping.ADGroupId).Name, true) == 0).ToList();
                        // Removal candidates are local members of the project group, judged from
                        // ProjectGroups as loaded at the start of this connection.
                        List<UserDto> gemUsersInGroup = alllUsers.Where(x => x.ProjectGroups.Any(c => c.Id == projectGroup.Id)).ToList();
                        if (allActiveDirectoryUsers.Count > 0)
                        {
                            // When any directory users were found, candidates are narrowed to
                            // usernames that start with the first found user's domain name,
                            // compared in lower case.
                            string domainName = allActiveDirectoryUsers[0].DomainName.ToLowerInvariant();
                            //filter users
                            gemUsersInGroup.RemoveAll(g => !g.Entity.Username.ToLowerInvariant().StartsWith(domainName));
                        }

                        //all users are authenticated on windows domain, so if user doesn't contains '\' should be ignored
                        gemUsersInGroup.RemoveAll(g => !g.Entity.Username.Contains("\\"));

                        // note, we have to check for the PairBag key as removals might happen after users have been added.
                        List<UserDto> notMembersAnymore = gemUsersInGroup.Where(x => !adUsersInGroup.Select(y => (y.DomainName + "\\" + y.UserName).ToLowerInvariant()).ToList().Contains(x.Entity.Username.ToLowerInvariant())).ToList();
                        // The entry is created on the first mapping for this project group and
                        // extended by later ones.
                        if (!groupsToRemove.ContainsKey(projectGroup.Id))
                        {
                            groupsToRemove.Add(projectGroup.Id, new PairBag<List<ActiveDirectoryUser>, List<UserDto>>() { First = new List<ActiveDirectoryUser>(), Second = new List<UserDto>() });
                        }

                        PairBag<List<ActiveDirectoryUser>, List<UserDto>> info = groupsToRemove[projectGroup.Id];
                        info.Second.AddRange(notMembersAnymore);
                        info.First.AddRange(adUsersInGroup);
                    }

                    // cache the update
                    try
                    {
                        // LastSyncDate uses local time, and a failure to save it is only logged.
                        adMapping.LastSyncDate = DateTime.Now;
                        _issueManager.GeminiContext.ProjectGroups.UpdateActiveGroupMapping(adMapping);
                    }
                    catch (Exception exc)
                    {
                        LogDebugMessage("Unable to Update AD Mapping for Active Directory group - " + adGroups.Find(g => g.Id == adMapping.ADGroupId).Name);
                        LogDebugMessage(exc.Message);
                    }
                }
                // Remove users from groups where they have changed group membership.
                foreach (var group in groupsToRemove)
                {
                    group.Value.First.ForEach((m) =>
                    {
                        group.Value.Second.RemoveAll(n => n.Entity.Username.ToLowerInvariant().Equals((m.DomainName + "\\" + m.UserName).ToLowerInvariant()));
                    });

                    // Distinct keeps the same membership from being deleted twice when several
                    // mappings listed the user.
                    foreach (var user in group.Value.Second.Distinct())
                    {
                        projectGroupManager.DeleteMembership(group.Key, user.Entity.Id, null);
                    }
                }
            }

            // Delete AD groups after successfull sync
            if (success)
            {
                // Stored groups are deleted when their name is absent from every connection's
                // directory listing, comparing trimmed names and ignoring case. For example, a
                // stored " Sales " is kept when "sales" was listed.
                var adGroups = _issueManager.GeminiContext.ActiveDirectory.GetAll();
                foreach (var adgroup in adGroups)
                {
                    if (!_allADGroups.Exists(c => c.Trim().Equals(adgroup.Name.Trim(), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        _issueManager.GeminiContext.ActiveDirectory.Delete(adgroup.Id);
                    }
                }
            }
        }
        
        /// <summary>
        /// Adds missing groups found in Active Directory to the stored groups.
        /// </summary>
        /// <param name="connectionString">The directory connection string.</param>
        /// <param name="username">The directory user name.</param>
        /// <param name="password">The directory password.</param>
        /// <param name="domain">The directory domain.</param>
        /// <param name="validateEmail">Whether e-mail addresses are validated.</param>
        /// <param name="validateLoginCount">Whether logons are validated.</param>
        /// <returns>True if groups were found or no error occurred, otherwise false.</returns>
        private bool SyncGroups(string connectionString, string username, string password, string domain, bool validateEmail, bool validateLoginCount)
        {
            // A separate provider is built from the same settings that the user sync's provider
            // uses.
            ActiveDirectoryProvider provider = new ActiveDirectoryProvider(this, connectionString, username, password, domain, validateEmail, validateLoginCount);
            List<ActiveDirectoryGroup> existingGroups = new List<ActiveDirectoryGroup>();

            try
            {
                 // If reading the stored groups fails, the error is logged and existingGroups
                 // stays empty.
                 existingGroups = _issueManager.GeminiContext.ActiveDirectory.GetAll();
            }
            catch (Exception exc)
            {
                LogDebugMessage("Failed to sync Active Directory groups");
                LogDebugMessage(exc.Message);
            }

            var adGroups = provider.GetActiveDirectoryGroups(connectionString, username, password, false);
            LogDebugMessage(String.Format("Found {0} Active Directory groups", adGroups.Count));

            // When groups are returned, their names are recorded in _allADGroups. Any name not
            // already stored, compared trimmed and ignoring case, is then created.
            if (adGroups.Count > 0)
            {
                _allADGroups.AddRange(adGroups);
                foreach (string domainGroup in adGroups)
                {
                    if (!existingGroups.Exists(c => c.Name.Trim().Equals(domainGroup.Trim(), StringComparison.InvariantCultureIgnoreCase)))
                    {
                        ActiveDirectoryGroup adGroup = new ActiveDirectoryGroup();
                        adGroup.Name = domainGroup;
                        adGroup = _issueManager.GeminiContext.ActiveDirectory.Create(adGroup);
                        // Adding the created group keeps a name repeated in the same listing from
                        // being created twice.
                        existingGroups.Add(adGroup);
                    }
                }
                return true;
            }
            // An empty listing counts as success unless the provider reports an exception, so an
            // empty listing without an error still lets the user sync go ahead.
            return !provider.HasCurrentException;
        }

        #region TimerJob

        /// <summary>
        /// Driver method for the timer job, will check to see if we have the license for it.
        /// </summary>
        /// <param name="issueManager">The issue manager for connecting to Gemini.</param>
        /// <returns>True if the job ran correctly, otherwise false.</returns>
        public override bool Run(IssueManager issueManager)
        {
            // Refuses to run on a free license unless it is a trial, and returns false.
            if (GeminiApp.LicenseSummary.IsFree && !GeminiApp.GeminiLicense.IsTrial)
            {
                LogDebugMessage("No Active Directory License, aborting!");
                return false;
            }

            LogDebugMessage("Active Directory Processing");

            // With sync turned off, the job reports success without touching the directory or the
            // stored data.
            if (!issueManager.UserContext.Config.SyncWithActiveDirectory)
            {
                return true;
            }

            // Must be set before ProcessActiveDirectory, which reads everything through it.
            _issueManager = issueManager;

            // we are mapped to AD, connect to it
            ProcessActiveDirectory();

            LogDebugMessage("Active Directory Processing Finished");

            return true;
        }

        /// <summary>
        /// Shutdown the job if it is running.
        /// </summary>
        public override void Shutdown()
        {
        }

        /// <summary>
        /// Test method for checking configuration of a timer job.
        /// </summary>
        /// <param name="issueManager">The issue manager for running the task.</param>
        /// <param name="log">Any logs from the testing.</param>
        /// <returns>True if the test was successful, otherwise false.</returns>
        public override bool Test(IssueManager issueManager, out string log)
        {
            try
            {
                log = string.Empty;

                _issueManager = issueManager;

                // Settings are split and paired by position exactly as in ProcessActiveDirectory.
                string[] connStrings = _issueManager.UserContext.Config.ActiveDirectoryConnectionString.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                string[] userNames = _issueManager.UserContext.Config.ActiveDirectoryUserName.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                string[] passwords = _issueManager.UserContext.Config.ActiveDirectoryPassword.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                string domain = _issueManager.UserContext.Config.ActiveDirectoryDomain;
                bool validateEmail = _issueManager.UserContext.Config.ActiveDirectoryValidateEmail;
                bool validateLogon = _issueManager.UserContext.Config.ActiveDirectoryValidateLogon;
                string[] domains = domain.HasValue() ? domain.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries) : new string[0];

                for (int i = 0; i < connStrings.Length; i++)
                {
                    string connectionString = connStrings[i];
                    string username = string.Empty;
                    string password = string.Empty;
                    string dom = null;
                    if (i < userNames.Length)
                    {
                        username = userNames[i];
                    }
                    if (i < passwords.Length)
                    {
                        password = passwords[i];
                    }
                    if (i < domains.Length)
                    {
                        dom = domains[i];
                    }

                    ActiveDirectoryProvider provider = new ActiveDirectoryProvider(this,connectionString, username, password, dom, validateEmail, validateLogon);
                    // The provider's Test result and log are returned from the first pass through
                    // the loop. With no connection strings, the method returns true with an empty
                    // log.
                    return provider.Test(connectionString, username, password, out log);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while reading the settings, is returned in
                // log as its full text, and the method returns false.
                log = ex.ToString();
            }

            return false;
        }

        /// <summary>
        /// Default run time for an Active Directory sync job.
        /// </summary>
        /// <param name="dataStore">Data store</param>
        /// <returns>The default interval.</returns>
        public override TimerJobSchedule GetInterval(Solvalix.Gemini.Contracts.Business.IGlobalConfigurationWidgetStore dataStore)
        {
            GlobalConfigurationWidgetData<TimerJobSchedule> savedData = dataStore.Get<TimerJobSchedule>(AppGuid);

            // A saved schedule counts as empty when Cron is empty and both intervals are null or
            // zero. For example, an empty Cron with IntervalInHours null and IntervalInMinutes 0
            // falls back to a schedule built from 60.
            if (savedData == null || savedData.Value == null || (savedData.Value.Cron.IsEmpty() && savedData.Value.IntervalInHours.GetValueOrDefault() == 0 && savedData.Value.IntervalInMinutes.GetValueOrDefault() == 0))
            {
                return new TimerJobSchedule(60);
            }

            return savedData.Value;
        }

        #endregion
    }
}
