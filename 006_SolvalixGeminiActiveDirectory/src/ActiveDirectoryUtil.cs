/*
 * Reads groups and users from Active Directory and sorts users into lists of accounts to add,
 * enable or disable, logging through the owning TimerJob. GetActiveDirectoryGroups lists group
 * names with paged System.DirectoryServices.Protocols searches. GetActiveDirectoryUsersInGroup
 * finds one group by cn, walks its member values (in ranges when the group is large) and hands
 * each value to GetUser, which recurses into nested groups and builds an ActiveDirectoryUser for
 * every other member. GetUser also fills per-user custom-field values into a mappings dictionary
 * and appends to the DisaledUsersDictionary passed by reference. The provider keeps three pieces
 * of state between calls: the domain resolved at construction, the nested groups already expanded
 * (kept until ClearGroupSeen), and the last exception caught.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Infrastructure.TimerJobs;
using Solvalix.Gemini.Models.Admin;

namespace Solvalix.Gemini.ActiveDirectory
{

    public class DisaledUsersDictionary
    {
        public List<UserDto> ActiveUsers { get; set; }
        public List<UserDto> DisabledUsers { get; set; }
        public List<ActiveDirectoryUser> UsersToDisable { get; set; }
        public List<ActiveDirectoryUser> UsersToEnable { get; set; }

        public DisaledUsersDictionary()
        {
            ActiveUsers = new List<UserDto>();
            DisabledUsers = new List<UserDto>();
            UsersToDisable = new List<ActiveDirectoryUser>();
            UsersToEnable = new List<ActiveDirectoryUser>();
        }
    }

    public class ActiveDirectoryProvider
    {
        /// <summary>
        /// Receives every logged exception and debug message.
        /// </summary>
        TimerJob _parent;
        /// <summary>
        /// NetBIOS domain name used for every user when set; when empty, GetUser derives a domain
        /// from each user's distinguished name instead.
        /// </summary>
        string _domain;

        /// <summary>
        /// When true, enabled accounts without a mail value are left out of the results.
        /// </summary>
        bool _validateEmail;
        /// <summary>
        /// When true, enabled accounts with a logonCount of zero, or none readable, are left out.
        /// </summary>
        bool _validateLoginCount;

        /// <summary>
        /// Last exception caught while listing groups or reading members. Only the constructor
        /// clears it, so once set it stays set for the provider's lifetime, and Test may report an
        /// exception from an earlier call.
        /// </summary>
        Exception _currentException;
        /// <summary>
        /// Empties the record of expanded nested groups. Call it before walking groups again with
        /// the same provider; otherwise groups expanded in an earlier walk are skipped and their
        /// members are missing from the results.
        /// </summary>
        public void ClearGroupSeen()
        {
            if (_groupsSeen != null && _groupsSeen.Count > 0)
            {
                _groupsSeen.Clear();
            }
        }

        public bool HasCurrentException
        {
            get
            {
                return _currentException != null;
            }
        }

        /// <summary>
        /// sAMAccountName of each nested group already expanded, compared ignoring case. It stops a
        /// group from being walked twice and ends cycles where groups contain each other.
        /// </summary>
        private List<string> _groupsSeen;

        /// <summary>
        /// An explicit domain wins. Otherwise SetDomainName asks the directory for the NetBIOS name
        /// using the same connection string and credentials, and leaves _domain null on failure.
        /// </summary>
        public ActiveDirectoryProvider(TimerJob parent, string connectionString, string username, string password, string domain, bool validateEmail, bool validateLoginCount)
        {
            _currentException = null;
            _groupsSeen = new List<string>();

            _parent = parent;
            _validateEmail = validateEmail;
            _validateLoginCount = validateLoginCount;

            if (domain.HasValue())
            {
                _domain = domain;
            }
            else
            {
                SetDomainName(connectionString, username, password);
            }
        }

        //Returns the server (and port) part of the connection string, or an empty string when there is no path after it
        private string GetActiveDirectoryServer(string connectionString)
        {
            var serverInfo = connectionString.Replace("LDAP://", "");
            if (serverInfo.Contains('/'))
            {
                serverInfo = serverInfo.Substring(0, serverInfo.IndexOf('/'));
            }
            else
            {
                serverInfo = string.Empty;
            }

            return serverInfo;
        }

        //Get the LDAP connection path after the server and port info, e.g. LDAP://server.example:3269/OU=Unit,DC=server,DC=example
        private string GetActiveDirectoryPath(string connectionString)
        {
            // With no slash, everything after the prefix is returned, so a bare DN such as
            // OU=Unit,DC=example is used unchanged as the search base.
            var serverInfo = connectionString.Replace("LDAP://", "");
            if (serverInfo.Contains('/'))
            {
                serverInfo = serverInfo.Substring(serverInfo.IndexOf('/')+1);
            }
            return serverInfo;
        }

        /// <summary>
        /// Escapes the five characters that have special meaning in an LDAP search filter as a
        /// backslash and two hex digits, so the value matches only literally. Example: a*b(c)
        /// becomes a\2ab\28c\29. Null and empty come back unchanged; every other character is
        /// copied as it is.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var escaped = new StringBuilder();

            foreach (var ch in value)
            {
                switch (ch)
                {
                    case '\\':
                        escaped.Append("\\5c");
                        break;
                    case '*':
                        escaped.Append("\\2a");
                        break;
                    case '(':
                        escaped.Append("\\28");
                        break;
                    case ')':
                        escaped.Append("\\29");
                        break;
                    case '\0':
                        escaped.Append("\\00");
                        break;
                    default:
                        escaped.Append(ch);
                        break;
                }
            }

            return escaped.ToString();
        }

        /// <summary>
        /// Accepts the server certificate only when a chain can be built for it and it is issued
        /// for the server connected to; a missing certificate is refused.
        /// </summary>
        public bool SSLCallback(LdapConnection connection, X509Certificate cer)
        {
            // When the server presents no certificate, the connection is refused.
            if (cer == null)
            {
                return false;
            }

            // chain.Build runs with the chain's default policy, and both the chain and the
            // host-name check must pass.
            using (var chain = new X509Chain())
            {
                var certificate = new X509Certificate2(cer);
                return chain.Build(certificate) && CertificateMatchesHost(connection, certificate);
            }
        }

        /// <summary>
        /// True when the server named in the connection, without its port, matches a DNS name in
        /// the certificate's subject alternative names, or its common name when there are none. A
        /// leading "*." stands for one label.
        /// </summary>
        private static bool CertificateMatchesHost(LdapConnection connection, X509Certificate2 certificate)
        {
            // Only the first server in the identifier is checked, and any port suffix is cut off:
            // dc1.example.com:3269 becomes dc1.example.com.
            var identifier = connection.Directory as LdapDirectoryIdentifier;
            if (identifier == null || identifier.Servers == null || identifier.Servers.Length == 0 || string.IsNullOrEmpty(identifier.Servers[0]))
            {
                return false;
            }

            var host = identifier.Servers[0];
            if (host.Contains(':'))
            {
                host = host.Substring(0, host.IndexOf(':'));
            }

            var names = new List<string>();
            foreach (X509Extension extension in certificate.Extensions)
            {
                if (extension.Oid == null || extension.Oid.Value != "2.5.29.17")
                {
                    continue;
                }
                // The extension value is a DER SEQUENCE (tag 0x30) of names. pos starts just after
                // that tag, and ReadDerLength moves it past the outer length so the loop begins at
                // the first name. A malformed header skips the whole extension.
                var raw = extension.RawData;
                int pos = 1;
                if (raw == null || raw.Length < 2 || raw[0] != 0x30 || ReadDerLength(raw, ref pos) < 0)
                {
                    continue;
                }
                while (pos < raw.Length)
                {
                    // Each name is a tag byte followed by a DER length. A length that runs past
                    // the buffer stops parsing this extension but keeps the names already read.
                    byte tag = raw[pos++];
                    int length = ReadDerLength(raw, ref pos);
                    if (length < 0 || pos + length > raw.Length)
                    {
                        break;
                    }
                    // dNSName is context tag [2].
                    if (tag == 0x82)
                    {
                        names.Add(Encoding.ASCII.GetString(raw, pos, length));
                    }
                    // Names with other tags, such as IP addresses, are stepped over by their
                    // length.
                    pos += length;
                }
            }

            // The common name is used only when no dNSName was found, even if the extension exists
            // and holds other name types.
            if (names.Count == 0)
            {
                names.Add(certificate.GetNameInfo(X509NameType.SimpleName, false));
            }

            foreach (var name in names)
            {
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }
                // The wildcard covers exactly the first label of host, and comparisons ignore
                // case. *.example.com matches dc1.example.com, but not a.dc1.example.com (whose
                // remainder is dc1.example.com) and not example.com (whose remainder is com).
                if (name.StartsWith("*."))
                {
                    var dot = host.IndexOf('.');
                    if (dot > 0 && string.Equals(host.Substring(dot + 1), name.Substring(2), StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
                else if (string.Equals(host, name, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads a DER length at pos and leaves pos just after it. Returns -1 when the buffer ends
        /// early or the form is unsupported. A first byte below 0x80 is the length itself;
        /// otherwise its low seven bits count the following bytes, from one to three, read
        /// big-endian. Example: 0x82 0x01 0x2C gives a count of 2 and a length of 0x012C = 300.
        /// </summary>
        private static int ReadDerLength(byte[] raw, ref int pos)
        {
            if (pos >= raw.Length)
            {
                return -1;
            }
            int length = raw[pos++];
            if (length < 0x80)
            {
                return length;
            }
            int count = length & 0x7f;
            if (count == 0 || count > 3)
            {
                return -1;
            }
            length = 0;
            for (int i = 0; i < count; i++)
            {
                if (pos >= raw.Length)
                {
                    return -1;
                }
                length = (length << 8) | raw[pos++];
            }
            return length;
        }

        /// <summary>
        /// Builds the connection used for the paged group searches.
        /// </summary>
        private LdapConnection GetLdapConnection(string connectionString, string username, string password)
        {
            var directoryServer = GetActiveDirectoryServer(connectionString);

            LdapConnection directoryConnection;

            // Only when server, user and password are all empty is a connection made with no
            // identifier and no credentials. Otherwise the credentials go with whatever server the
            // connection string names, even an empty one.
            if (string.IsNullOrEmpty(directoryServer) && string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
            {
                directoryConnection = new LdapConnection("");
            }
            else
            {
                directoryConnection = new LdapConnection(new LdapDirectoryIdentifier(directoryServer), new System.Net.NetworkCredential(username, password));
            }

            // Referrals from the server are not followed, so results come only from the server
            // connected to.
            directoryConnection.SessionOptions.ReferralChasing = ReferralChasingOptions.None;

            // Port 3269 in the server part switches the session to LDAP version 3 over SSL, with
            // SSLCallback deciding whether the server certificate is accepted. Other ports get no
            // SSL settings here.
            if (directoryServer.HasValue() && (directoryServer.Contains(":3269")))
            {
                directoryConnection.SessionOptions.ProtocolVersion = 3;
                directoryConnection.SessionOptions.VerifyServerCertificate = new VerifyServerCertificateCallback(SSLCallback);
                directoryConnection.SessionOptions.SecureSocketLayer = true;
            }
            return directoryConnection;
        }

        private DirectoryEntry GetDirectoryObject(string connectionString, string username, string password)
        {
            if (!connectionString.ToLowerInvariant().StartsWith("ldap://"))
            {
                connectionString = "LDAP://" + connectionString;
            }

            DirectoryEntry dirEntry;

            if (string.IsNullOrEmpty(username))
            {
                dirEntry = new DirectoryEntry(connectionString);
            }
            else
            {
                dirEntry = new DirectoryEntry(connectionString, username, password);
            }

            return dirEntry;
        }

        /// <summary>
        /// Returns only the first value of a multi-valued attribute, as a string. When the entry
        /// lacks the attribute it returns an empty string, so callers never get null.
        /// </summary>
        public string GetProperty(DirectoryEntry oDE, string propertyName)
        {
            if (oDE.Properties.Contains(propertyName))
                return oDE.Properties[propertyName][0].ToString();
            return string.Empty;
        }


        /// <summary>
        /// Looks up the account whose sAMAccountName equals the username given as a credential,
        /// searching below the connection path, and returns null when none matches. GroupName is
        /// set to empty and Guid and SID are left unset. DomainName comes from the entry's dc
        /// attribute and is empty when the entry has none.
        /// </summary>
        public ActiveDirectoryUser GetActiveDirectoryUser(string connectionString, string username, string password)
        {
            DirectoryEntry dirEntry = GetDirectoryObject(connectionString, username, password);
            DirectorySearcher searcher = new DirectorySearcher(dirEntry);
            searcher.SearchRoot = dirEntry;
            // The username is escaped so that characters such as * or ( cannot change the filter.
            searcher.Filter = "(SAMAccountName=" + EscapeLdapFilterValue(username) + ")";
            searcher.PropertiesToLoad.Add("sAMAccountName");
            searcher.PropertiesToLoad.Add("mail");
            searcher.PropertiesToLoad.Add("givenName");
            searcher.PropertiesToLoad.Add("sn");

            var e = searcher.FindOne();

            if (e == null)
            {
                return null;
            }

            // Values are read from a fresh DirectoryEntry for the match, not from the properties
            // loaded into the search result.
            var userEntry = e.GetDirectoryEntry();

            return new ActiveDirectoryUser()
            {
                UserName = GetProperty(userEntry, "sAMAccountName"),
                DomainName = GetProperty(userEntry, "dc"),
                GroupName = string.Empty,
                EmailAddress = GetProperty(userEntry, "mail"),
                FirstName = GetProperty(userEntry, "givenName"),
                Surname = GetProperty(userEntry, "sn")
            };
        }

        /// <summary>
        /// Finds the domain's NetBIOS name in two steps. First rootDSE gives the
        /// defaultNamingContext, e.g. DC=corp,DC=example,DC=com. Then the children of
        /// CN=Partitions,CN=Configuration under that context are scanned for the one whose nCName
        /// equals it, and its NetBIOSName, e.g. CORP, is kept.
        /// </summary>
        private void SetDomainName(string connectionString, string username, string password)
        {
            try
            {
                // _domain is cleared first, so if no partition matches or any step throws, it
                // stays null and GetUser falls back to deriving names from distinguished names.
                _domain = null;
                var directoryServer = GetActiveDirectoryServer(connectionString);
                // Without a server in the connection string, rootDSE and the partitions are read
                // from the default server.
                var defaultNamingContext = directoryServer.HasValue() ? string.Format("LDAP://{0}/rootDSE", directoryServer) : "LDAP://rootDSE";
                var rootDSE = new DirectoryEntry(defaultNamingContext, username, password);
                string value = (string)rootDSE.Properties["defaultNamingContext"][0];

                if (!string.IsNullOrEmpty(value))
                {
                    var netBiosName = directoryServer.HasValue() ? string.Format("LDAP://{0}/CN=Partitions,CN=Configuration,{1}", directoryServer, value) : string.Format("LDAP://CN=Partitions,CN=Configuration,{0}", value);
                    DirectoryEntry partitions = new DirectoryEntry(netBiosName, username, password);

                    foreach (DirectoryEntry entry in partitions.Children)
                    {
                        if (((string)(entry.Properties["nCName"][0])) == value)
                        {
                            _domain = ((string)(entry.Properties["NetBIOSName"][0]));
                            break;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // Failures here are logged but not stored in _currentException, so Test does not
                // report them.
                _domain = null;
                _parent.LogException(ex);
            }
        }

        /// <summary>
        /// Returns the cn of every group below the connection path, fetched in pages of 500 through
        /// PageResultRequestControl. With oneOnly set, only the first page is read, so at most 500
        /// names come back; Test uses this as a quick connection check.
        /// </summary>
        public List<string> GetActiveDirectoryGroups(string connectionString, string username, string password, bool oneOnly = false)
        {
            try
            {
                List<string> groups = new List<string>();

                LdapConnection ldapConnection = GetLdapConnection(connectionString, username, password);
                // The base DN is the part of the connection string after the server, and the
                // subtree scope also covers nested organizational units.
                SearchRequest directoryRequest = new SearchRequest(GetActiveDirectoryPath(connectionString), "(&(objectClass=group)(cn=*))", System.DirectoryServices.Protocols.SearchScope.Subtree, new string[] { "cn" });
                var pageControl = new PageResultRequestControl(500);
                directoryRequest.Controls.Add(pageControl);
                SearchResponse directoryResponse;
                do
                {
                    directoryResponse = ldapConnection.SendRequest(directoryRequest) as SearchResponse;
                    // The server's response control carries the cookie for the next page. Copying
                    // it into the request control makes the next SendRequest continue where this
                    // one stopped, and an empty cookie means the last page has been read.
                    foreach (DirectoryControl cntrRes in directoryResponse.Controls)
                    {
                        if (cntrRes is PageResultResponseControl)
                        {
                            pageControl.Cookie = ((PageResultResponseControl)cntrRes).Cookie;
                            break;
                        }
                    }
                    foreach (SearchResultEntry entry in directoryResponse.Entries)
                    {
                        groups.Add((string)entry.Attributes["cn"][0]);
                    }
                }
                while (pageControl.Cookie.Length != 0 && !oneOnly);

                return groups;
            }
            catch (Exception ex)
            {
                // Any failure, including one on a later page, discards the groups already
                // collected. The error is logged and kept for HasCurrentException and Test, and an
                // empty list is returned.
                _parent.LogException(ex);
                _currentException = ex;
                return new List<string>();
            }
        }

        /// <summary>
        /// Returns the users reachable from the group whose cn is groupName, including through
        /// nested groups, or an empty list when no such group is found. A member that fails is
        /// logged, kept in _currentException and skipped, so one bad member does not stop the rest.
        /// masterGroupName is the top-level group, carried into nested calls so that every user is
        /// labelled with it.
        /// </summary>
        public List<ActiveDirectoryUser> GetActiveDirectoryUsersInGroup(string connectionString, string username, string password, string groupName, Dictionary<string, Dictionary<string, string>> mappings, GlobalConfigurationWidgetData<ADWidgetData> mappingData, ref DisaledUsersDictionary disabledUsers, string masterGroupName = null)
        {
            var serverInfo = connectionString.Replace("LDAP://", "");
            if (serverInfo.Contains('/'))
            {
                serverInfo = serverInfo.Substring(0, serverInfo.IndexOf('/') + 1);
            }
            else
            {
                serverInfo = string.Empty;
            }

            var dsUser = new List<ActiveDirectoryUser>();
            DirectoryEntry dirEntry = GetDirectoryObject(connectionString, username, password);
            DirectorySearcher searcher = new DirectorySearcher();
            searcher.SearchRoot = dirEntry;
            // The group is found by its escaped cn, searching from the connection path.
            searcher.Filter = "(&(objectClass=group)(cn=" + EscapeLdapFilterValue(groupName) + "))";
            var e = searcher.FindOne();
            if (e != null)
            {
                // The group is reopened by its own path, with the same credentials, to read
                // member.
                DirectoryEntry entry = GetDirectoryObject(e.Path, username, password);
                PropertyCollection coll = entry.Properties;
                int num = coll["member"].Count;
                // Groups with fewer than 1000 values in member are read directly; larger ones go
                // through ranged retrieval in steps of 1000.
                if (num < 1000)
                {
                    for (int i = 0; i < num; i++)
                    {
                        try
                        {
                            object obj = coll["member"][i];
                            GetUser(obj, ref dsUser, connectionString, conString: serverInfo, username: username, password: password, groupName: groupName, mappings: mappings, mappingData: mappingData, masterGroupName: masterGroupName, disabledUsers: ref disabledUsers);
                        }
                        catch (Exception eu)
                        {
                            _parent.LogException(eu);
                            _currentException = eu;
                        }
                    }
                }
                else
                {
                    DirectoryEntry rangeEntry = new DirectoryEntry(entry.Path, username, password);
                    DirectorySearcher rangeSearcher = new DirectorySearcher(rangeEntry);
                    rangeSearcher.Filter = "(objectClass=*)";

                    uint rangeStep = 1000;
                    uint rangeLowIndex = 0;
                    uint rangeHighIndex = (rangeLowIndex + (rangeStep - 1));

                    bool isLastQuery = false;

                    bool resetQuery = false;

                    // Each request asks for member;range=low-high. The final chunk comes back
                    // under a name with -* as its upper bound, so the exact range name is missing
                    // from that result. The same low index is then asked again as low-*, which
                    // returns the rest and ends the loop. Example with 2500 members: 0-999 and
                    // 1000-1999 come back, 2000-2999 does not, and 2000-* returns the last 500. If
                    // low-* also returns nothing, the loop ends as well.
                    do
                    {
                        string currentRange;
                        if (!resetQuery)
                        {
                            currentRange = string.Format("member;range={0}-{1}", rangeLowIndex, rangeHighIndex);
                        }
                        else
                        {
                            currentRange = string.Format("member;range={0}-*", rangeLowIndex);
                        }
                        rangeSearcher.PropertiesToLoad.Clear();
                        rangeSearcher.PropertiesToLoad.Add(currentRange);
                        SearchResult rangeResult = rangeSearcher.FindOne();

                        if (rangeResult.Properties.Contains(currentRange))
                        {
                            foreach (object obj in rangeResult.Properties[currentRange])
                            {
                                try
                                {
                                    // Only string values are treated as member DNs; anything else
                                    // is skipped.
                                    if (obj.GetType().Equals(typeof(string)))
                                    {
                                        GetUser(obj, ref dsUser, connectionString, conString: serverInfo, username: username, password: password, groupName: groupName, mappings: mappings, mappingData: mappingData, masterGroupName: masterGroupName, disabledUsers: ref disabledUsers);
                                    }
                                }
                                catch (Exception eu)
                                {
                                    _parent.LogException(eu);
                                    _currentException = eu;
                                }
                            }
                            if (resetQuery)
                            {
                                isLastQuery = true;
                            }
                        }
                        else if (!resetQuery)
                        {
                            resetQuery = true;
                        }
                        else
                        {
                            isLastQuery = true;
                        }
                        // After the switch to low-*, low stays where it was, so the open-ended
                        // request starts at the first unread member.
                        if (!resetQuery)
                        {
                            rangeLowIndex = rangeHighIndex + 1;
                            rangeHighIndex = (rangeLowIndex + (rangeStep - 1));
                        }
                    }
                    while (!isLastQuery);
                    rangeSearcher.Dispose();
                }

                // Both entries are closed only when the group was found.
                entry.Close();
                dirEntry.Close();
            }
            return dsUser;
        }

        /// <summary>
        /// Opens the member named by its DN and either expands it as a nested group or turns it
        /// into an ActiveDirectoryUser. A user is appended to dsUser only when it passes the UAC,
        /// login-count and email rules; disabled accounts may instead be queued in
        /// disabledUsers.UsersToDisable. Exceptions raised after the account type is read propagate
        /// to the caller, which skips the member.
        /// </summary>
        private void GetUser(object coll, ref List<ActiveDirectoryUser> dsUser, string connectionString, string conString, string username, string password, string groupName, Dictionary<string, Dictionary<string, string>> mappings, GlobalConfigurationWidgetData<ADWidgetData> mappingData, string masterGroupName, ref DisaledUsersDictionary disabledUsers)
        {
            DirectoryEntry child = GetDirectoryObject(string.Format("LDAP://{0}{1}", conString, coll), username, password);

            // If sAMAccountType cannot be read, the member is treated as a user (type 0) and the
            // error is only logged.
            var accountType = 0;

            try
            {
                if (child.Properties.Contains("sAMAccountType"))
                {
                    accountType = (int)child.Properties["sAMAccountType"].Value;
                }
            }
            catch (Exception ex)
            {
                _parent.LogException(ex);
            }
            // This is a "SAM_GROUP_OBJECT" || "SAM_NON_SECURITY_GROUP_OBJECT" so process nested group
            if ((accountType == 0x10000000) || (accountType == 0x10000001))
            {
                var nestedGroupName = GetProperty(child, "sAMAccountName");

                // A nested group is expanded only the first time this provider sees its name. Its
                // users are labelled with masterGroupName when set, otherwise with this group's
                // name.
                if (nestedGroupName.HasValue() && _groupsSeen.Find(g => g.Equals(nestedGroupName, StringComparison.InvariantCultureIgnoreCase)) == null)
                {
                    _groupsSeen.Add(nestedGroupName);
                    dsUser.AddRange(GetActiveDirectoryUsersInGroup(connectionString, username, password, nestedGroupName, mappings, mappingData, ref disabledUsers, masterGroupName.HasValue() ? masterGroupName : groupName));
                }
            }
            else
            {
                ActiveDirectoryUser ad = new ActiveDirectoryUser();
                ad.UserName = GetProperty(child, "sAMAccountName");


                var domainName = GetProperty(child, "distinguishedName");

                // With no NetBIOS name known, the second-to-last DC= component of the DN is taken.
                // For CN=Jo,OU=Staff,DC=corp,DC=example,DC=com, the text before the last DC= ends
                // in DC=example, so domainName becomes example. If those steps throw, the first
                // DC= component is used instead.
                if (_domain.IsEmpty())
                {
                    try
                    {
                        string dn = domainName;
                        var locationOfDC = dn.LastIndexOf("DC=");
                        dn = dn.Substring(0, locationOfDC);
                        dn = dn.Substring(dn.LastIndexOf("DC=") + 3);
                        domainName = dn.Substring(0, dn.IndexOf(","));
                    }
                    catch
                    {
                        domainName = domainName.Substring((domainName.IndexOf("DC=") + 3));
                        domainName = domainName.Substring(0, domainName.IndexOf(","));
                    }
                }
                else
                {
                    domainName = _domain;
                }

                // The domain is upper-cased, so the keys built below read as EXAMPLE\jo before any
                // lower-casing.
                ad.DomainName = domainName.ToUpperInvariant();

                int logOnCount = 0;
                // A missing or non-numeric logonCount leaves logOnCount at 0, which fails the
                // login-count check when that check is enabled.
                int.TryParse(GetProperty(child, "logonCount"), out logOnCount);

                ad.GroupName = masterGroupName.HasValue() ? masterGroupName : groupName;
                ad.EmailAddress = GetProperty(child, "mail");
                ad.FirstName = GetProperty(child, "givenName");
                ad.Surname = GetProperty(child, "sn");
                // Guid is the entry's object GUID in Guid.ToString's default hyphenated form.
                ad.Guid = child.Guid.ToString();

                // The SID is read from the entry's objectSid over the configured connection and
                // credentials.
                ad.SID = new SecurityIdentifier((byte[])child.Properties["objectSid"].Value, 0).ToString();

                // Variable userAccountControl contains information about which AD
                // account is enabled. AD account is enabled if 
                // the second bit is not set (userAccountControl & 0x0002) == 0

                string UAC = GetProperty(child, "userAccountControl");

                // ToInt is given 512 here. The active test below needs bit 0x200 set and bit
                // 0x0002 clear: 512 (0x200) and 66048 (0x10200) pass, while 514 (0x202) fails and
                // falls into the disabled branch instead.
                int intUAC = UAC.ToInt(512);

                // Every member user is logged here before any filter, so the debug log also shows
                // users that are later left out.
                _parent.LogDebugMessage(string.Format("Found user: {0}\\{1} ({2}) in group: {3}", ad.DomainName, ad.UserName, ad.EmailAddress, groupName));

                //if active
                if ((!_validateLoginCount || logOnCount > 0) && ((intUAC & 0x200) != 0 && (intUAC & 0x0002) == 0))
                {
                    // Email is required only when _validateEmail is set. Enabled users that fail
                    // the email or login-count test are neither added nor queued for disabling.
                    if (!string.IsNullOrEmpty(ad.EmailAddress) || !_validateEmail)
                    {
                        dsUser.Add(ad);

                        _parent.LogDebugMessage(string.Format("Added user: {0}\\{1} ({2}) in group: {3}", ad.DomainName, ad.UserName, ad.EmailAddress, groupName));

                        var currentADUsername = ad.DomainName + "\\" + ad.UserName;

                        var userToEnable = disabledUsers.DisabledUsers.Find(d => d.Entity.Username.Equals(currentADUsername, StringComparison.InvariantCultureIgnoreCase));

                        if (userToEnable != null)
                        {
                            disabledUsers.UsersToEnable.Add(ad);
                        }

                        // Custom-field values are gathered only when a mappings dictionary is
                        // passed; Test passes null.
                        if (mappings != null)
                        {
                            string key = ad.DomainName + '\\' + ad.UserName;
                            key = key.ToLower();

                            if (!mappings.ContainsKey(key))
                            {
                                mappings.Add(key, new Dictionary<string, string>());

                                var customFields = mappings[key];

                                foreach (var mapping in mappingData.Value.Mappings)
                                {
                                    var adValue = string.Empty;
                                    try
                                    {
                                        adValue = GetProperty(child, mapping.ADField);
                                    }
                                    catch (Exception ex)
                                    {
                                        _parent.LogException(ex);
                                    }
                                    if (adValue.HasValue())
                                    {
                                        // For the manager attribute the stored value is a DN. It
                                        // is opened through the same server prefix and replaced by
                                        // the manager's cn. If that lookup throws or finds no cn,
                                        // this mapping is skipped for the user.
                                        if (mapping.ADField.Equals("manager", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            try
                                            {
                                                var manager = GetDirectoryObject(string.Format("LDAP://{0}{1}", conString, adValue), username, password);
                                                if (manager == null)
                                                {
                                                    continue;
                                                }
                                                adValue = GetProperty(manager, "cn");
                                                if (adValue.IsEmpty())
                                                {
                                                    continue;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                _parent.LogException(ex);
                                                continue;
                                            }
                                        }
                                        // Several mappings that point at one custom field are
                                        // joined: department Sales followed by company Acme gives
                                        // Sales, Acme. Trailing whitespace is trimmed from each
                                        // value.
                                        if (customFields.ContainsKey(mapping.CustomField))
                                        {
                                            customFields[mapping.CustomField] = customFields[mapping.CustomField] + ", " + adValue.TrimEnd();
                                        }
                                        else
                                        {
                                            customFields.Add(mapping.CustomField, adValue.TrimEnd());
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if ((intUAC & 0x202) == 0x202)
                {
                    var currentADUsername = ad.DomainName + "\\" + ad.UserName;

                    var userToDisable = disabledUsers.DisabledUsers.Find(d => d.Entity.Username.Equals(currentADUsername, StringComparison.InvariantCultureIgnoreCase));

                    var userExists = disabledUsers.ActiveUsers.Find(a => a.Entity.Username.Equals(currentADUsername, StringComparison.InvariantCultureIgnoreCase));

                    if (userToDisable == null && userExists != null)
                    {
                        disabledUsers.UsersToDisable.Add(ad);
                    }

                }
            }

            child.Close();
        }

        /// <summary>
        /// Checks a connection by reading the first page of groups, then walking the groups one by
        /// one until one yields at least one user. It passes no mappings and a fresh
        /// DisaledUsersDictionary, so nothing is queued outside this call. log gets the stored
        /// exception text when there is one, otherwise a fixed message. Nested groups expanded here
        /// are recorded in _groupsSeen, as in a normal walk.
        /// </summary>
        public bool Test(string connectionString, string username, string password, out string log)
        {
            log = string.Empty;

            List<string> groups = GetActiveDirectoryGroups(connectionString, username, password, true);

            if (groups.Count == 0)
            {
                if (_currentException != null)
                {
                    log = _currentException.ToString();
                }
                else
                {
                    log = "Cannot find Active Directory Groups. Please check your Active Directory connection string.";
                }
                return false;
            }
            List<ActiveDirectoryUser> dsUsers = null;

            var users = new DisaledUsersDictionary();

            foreach (var group in groups)
            {
                dsUsers = GetActiveDirectoryUsersInGroup(connectionString, username, password, group, null, null, ref users, null);

                if (dsUsers.Count > 0)
                {
                    break;
                }
            }

            // dsUsers can be null only when groups was empty, and that case already returned; here
            // it holds the last group's result.
            if (dsUsers == null || dsUsers.Count == 0)
            {
                if (_currentException != null)
                {
                    log = _currentException.ToString();
                }
                else
                {
                    log = "Cannot find Active Directory Users. Please check your Active Directory connection string.";
                }
                return false;
            }

            return true;
        }
    }
}
