// Stands in for the Gemini host's API: Solvalix.Gemini.Commons.Entity (the host's stored records).
namespace Solvalix.Gemini.Commons.Entity
{
    using System;

    /// <summary>
    /// An issue as the host stores it.
    /// </summary>
    public partial class Issue
    {
        public int Id { get; set; }
        public int ProjectId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public int ReportedBy { get; set; }
        public DateTime Created { get; set; }
        public DateTime Revised { get; set; }

        /// <summary>
        /// When the issue was closed; null while it is open.
        /// </summary>
        public DateTime? Closed { get; set; }
    }

    /// <summary>
    /// A project: its code prefixes the keys of its issues.
    /// </summary>
    public partial class Project
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A user of the host.
    /// </summary>
    public partial class User
    {
        public int Id { get; set; }
        public string Username { get; set; }
    }
}
