// Stands in for the Gemini host's API: Solvalix.Gemini.Infrastructure.Managers (the managers the apps work through).
namespace Solvalix.Gemini.Infrastructure.Managers
{
    using System.Collections.Generic;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Contracts.Caching;

    /// <summary>
    /// Reads and searches the host's issues.
    /// </summary>
    public partial class IssueManager
    {
        public ICacheContainer Cache;
        public UserContext UserContext;
        public IGeminiContext GeminiContext;

        public IssueManager(ICacheContainer cache, UserContext userContext, IGeminiContext geminiContext)
        {
            Cache = cache;
            UserContext = userContext;
            GeminiContext = geminiContext;
        }

        /// <summary>
        /// The issues whose key or title holds the term (any case), in id order, at most max of them.
        /// </summary>
        public List<IssueDto> GetIssues(string term, bool includeClosed, int max)
        {
            return GetIssues(new IssuesFilter() { SearchKeywords = term, IncludeClosed = includeClosed }, max);
        }

        /// <summary>
        /// Wraps the issue with its key (project code and id), its project and its custom field values.
        /// </summary>
        public IssueDto ConvertToDto(Issue issue)
        {
            var project = GeminiContext.Projects.Get(issue.ProjectId);
            var dto = new IssueDto() { Entity = issue, IssueKey = $"{(project == null ? "?" : project.Code)}-{issue.Id}", Project = new ProjectDto() { Entity = project } };
            FillCustomFields(dto);

            return dto;
        }
    }
}
