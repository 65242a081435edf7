// Stands in for the Gemini host's API: Solvalix.Gemini.Commons.Dto (what the host hands the apps).
namespace Solvalix.Gemini.Commons.Dto
{
    using Solvalix.Gemini.Commons.Entity;

    /// <summary>
    /// An issue with what the host works out for it (its key).
    /// </summary>
    public partial class IssueDto
    {
        public Issue Entity { get; set; }

        public int Id
        {
            get { return Entity.Id; }
        }

        public string Title
        {
            get { return Entity.Title; }
        }

        /// <summary>
        /// The project code and the issue id, e.g. "PRJ-12".
        /// </summary>
        public string IssueKey { get; set; }

        public bool IsClosed
        {
            get { return Entity.Closed.HasValue; }
        }
    }

    /// <summary>
    /// A user with what the host works out for it.
    /// </summary>
    public partial class UserDto
    {
        public User Entity { get; set; }
    }

    /// <summary>
    /// The request's user and the host's base url.
    /// </summary>
    public partial class UserContext
    {
        /// <summary>
        /// The host's base url.
        /// </summary>
        public string Url { get; set; }

        public UserDto User { get; set; }
    }
}
