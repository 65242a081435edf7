/*
 * Plain data holder for one directory account. ActiveDirectoryProvider fills it; GetUser sets
 * GroupName to the top-level group and upper-cases DomainName.
 */
namespace Solvalix.Gemini.ActiveDirectory
{
    public class ActiveDirectoryUser
    {
        public int UserID { get; set; }

        public string DomainName { get; set; }

        public string UserName { get; set; }

        public string GroupName { get; set; }

        public string FirstName { get; set; }

        public string Surname { get; set; }

        public string EmailAddress { get; set; }

        public string Guid { get; set; }

        public string SID { get; set; }
    }
}
