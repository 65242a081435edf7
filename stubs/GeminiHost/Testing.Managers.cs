// Stands in for the Gemini host's API: Solvalix.Gemini.Infrastructure.Managers (issues, meta, projects,
// users, custom fields, apps) as far as the Testing app calls them, on the host's repositories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Contracts.Business;
using Solvalix.Gemini.Contracts.Caching;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Extensibility.Events;
using Solvalix.Gemini.Infrastructure.Apps;

namespace Solvalix.Gemini.Infrastructure.Managers
{
    public partial class IssueManager
    {
        /// <summary>
        /// The issue as the host shows it: a copy of the record with its key, project and custom field
        /// values.
        /// </summary>
        public IssueDto Convert(Issue issue)
        {
            return ConvertToDto(Stored.Copy(issue));
        }

        /// <summary>
        /// Adds the custom fields of the issue's project template with their values on the issue.
        /// </summary>
        private void FillCustomFields(IssueDto dto)
        {
            var data = GeminiContext.CustomFields.GetData(dto.Entity.Id);
            foreach (var field in GeminiContext.CustomFields.GetAll().Where(f => dto.Project?.Entity != null && f.TemplateId == dto.Project.Entity.TemplateId))
            {
                var value = data.Find(d => d.CustomFieldId == field.Id) ?? new CustomFieldData() { CustomFieldId = field.Id, IssueId = dto.Entity.Id, ProjectId = dto.Entity.ProjectId, Data = string.Empty };
                dto.CustomFields.Add(new CustomFieldDataDto() { Name = field.Name, Entity = value, FormattedData = value.Data });
            }
        }

        /// <summary>
        /// Stores a new issue.
        /// </summary>
        public IssueDto Create(Issue issue)
        {
            issue.Created = issue.Revised = DateTime.UtcNow;

            return Convert(GeminiContext.Issues.Create(issue));
        }

        /// <summary>
        /// Stores the issue's changes (see Update(Issue)); the stand-in raises no events for them.
        /// </summary>
        public IssueDto Update(Issue issue, bool raiseEvents)
        {
            return Convert(Update(issue));
        }

        /// <summary>
        /// Removes the issue and tells the apps (AfterIssueDeletedEvent).
        /// </summary>
        public void Delete(int id)
        {
            var issue = GeminiContext.Issues.Get(id);
            if (issue == null)
            {
                return;
            }

            GeminiContext.Issues.Delete(id);
            GeminiEventDispatcher.Instance.AfterIssueDeleted(new IssueEventArgs() { Entity = issue, Context = GeminiContext });
        }

        /// <summary>
        /// The issues the filter selects, in id order, at most max of them.
        /// </summary>
        public List<IssueDto> GetIssues(IssuesFilter filter, int max)
        {
            return Filter(filter).Take(max).ToList();
        }

        /// <summary>
        /// The issues the filter selects, in id order. The stand-in keeps no issue cache, so useCache
        /// changes nothing.
        /// </summary>
        public List<IssueDto> GetFiltered(IssuesFilter filter, bool useCache = true)
        {
            return Filter(filter).ToList();
        }

        /// <summary>
        /// Open issues (and closed ones when asked) of the listed types and ids, from the source, whose
        /// key or title holds the keywords.
        /// </summary>
        private IEnumerable<IssueDto> Filter(IssuesFilter filter)
        {
            var types = (filter.Types ?? string.Empty).SplitEntries('|');
            var ids = (filter.Issues ?? string.Empty).SplitEntries('|');
            var source = filter.Source.IsEmpty() ? null : new Regex("^" + string.Join(".*", filter.Source.Split('%').Select(Regex.Escape)) + "$", RegexOptions.Singleline);
            var keywords = filter.SearchKeywords ?? string.Empty;

            return GeminiContext.Issues.GetAll().Where(i => filter.IncludeClosed || !i.Closed.HasValue)
                .Where(i => types.Count == 0 || types.Contains(i.TypeId))
                .Where(i => ids.Count == 0 || ids.Contains(i.Id))
                .Where(i => !filter.SourceType.HasValue || i.OriginatorType == filter.SourceType)
                .Where(i => source == null || (i.OriginatorData != null && source.IsMatch(i.OriginatorData)))
                .Select(Convert)
                .Where(d => d.IssueKey.IndexOf(keywords, StringComparison.OrdinalIgnoreCase) >= 0 || (d.Title ?? string.Empty).IndexOf(keywords, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }

    public partial class MetaManager
    {
        /// <summary>
        /// The issue types of all project templates.
        /// </summary>
        public List<IssueTypeDto> TypeGetAll()
        {
            return m_GeminiContext.Meta.TypeGet().Select(t => new IssueTypeDto() { Entity = t }).ToList();
        }

        /// <summary>
        /// The types of one project template.
        /// </summary>
        public List<IssueTypeDto> TypeGetAll(int templateId)
        {
            return TypeGetAll().FindAll(t => t.Entity.TemplateId == templateId);
        }

        /// <summary>
        /// The type of that id, or null.
        /// </summary>
        public IssueTypeDto TypeGet(int id)
        {
            return TypeGetAll().Find(t => t.Entity.Id == id);
        }

        public IssueTypeDto TypeCreate(IssueType type)
        {
            return new IssueTypeDto() { Entity = m_GeminiContext.Meta.TypeCreate(type) };
        }
    }

    public partial class ProjectManager
    {
        public IGeminiContext GeminiContext { get; }

        /// <summary>
        /// The project of that id, or null.
        /// </summary>
        public ProjectDto Get(int id)
        {
            var project = GeminiContext.Projects.Get(id);

            return project == null ? null : new ProjectDto() { Entity = project };
        }

        /// <summary>
        /// The projects in use (the stand-in archives none).
        /// </summary>
        public List<ProjectDto> GetActive()
        {
            return GeminiContext.Projects.GetAll().Select(p => new ProjectDto() { Entity = p }).ToList();
        }
    }

    public partial class UserManager
    {
        public UserContext UserContext { get; }
    }

    /// <summary>
    /// The custom fields of the project templates and their values.
    /// </summary>
    public partial class CustomFieldManager
    {
        public CustomFieldManager(ICacheContainer cache, UserContext userContext, IGeminiContext geminiContext)
        {
            GeminiContext = geminiContext;
        }

        public IGeminiContext GeminiContext { get; }

        public List<CustomFieldDto> GetAll()
        {
            return GeminiContext.CustomFields.GetAll().Select(f => new CustomFieldDto() { Entity = f }).ToList();
        }

        /// <summary>
        /// The field of that id, or null.
        /// </summary>
        public CustomFieldDto Get(int id)
        {
            return GetAll().Find(f => f.Entity.Id == id);
        }

        /// <summary>
        /// The fields of one project template.
        /// </summary>
        public List<CustomFieldDto> GetTemplateCustomFields(int templateId)
        {
            return GetAll().FindAll(f => f.Entity.TemplateId == templateId);
        }

        public CustomFieldDto Create(CustomField field)
        {
            return new CustomFieldDto() { Entity = GeminiContext.CustomFields.Create(field) };
        }

        /// <summary>
        /// Stores a field's value on its issue.
        /// </summary>
        public void Update(CustomFieldData data)
        {
            GeminiContext.CustomFields.SaveData(data);
        }
    }

    /// <summary>
    /// The installed apps: their folders and their widgets.
    /// </summary>
    public partial class AppManager
    {
        public static AppManager Instance { get; } = new AppManager();

        /// <summary>
        /// The url of a file in the app's folder.
        /// </summary>
        public string GetAppUrl(string appId, string path)
        {
            return $"~/App_Data/apps/{appId}/{path}";
        }

        /// <summary>
        /// Shows the app's widget (the controller of the app's assembly with that app and control GUID)
        /// for the issue, within the caller's request, and renders its markup.
        /// </summary>
        public string ItemContentWidgetsOnShow(Controller caller, UserContext userContext, IGeminiContext geminiContext, ICacheContainer cache, IssueDto issue, string appId, string controlId)
        {
            var widgetType = caller.GetType().Assembly.GetTypes().Single(t => typeof(BaseAppController).IsAssignableFrom(t) &&
                string.Equals(t.GetCustomAttribute<AppGuidAttribute>()?.Guid, appId, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(t.GetCustomAttribute<AppControlGuidAttribute>()?.Guid, controlId, StringComparison.OrdinalIgnoreCase));

            var widget = (BaseAppController)Activator.CreateInstance(widgetType);
            if (caller.ControllerContext != null)
            {
                widget.ControllerContext = new ControllerContext(caller.ControllerContext.RequestContext, widget);
            }

            return Render(widget, widget.Show(issue).Markup);
        }

        /// <summary>
        /// A widget's markup as the page gets it: its HTML, or its view (in the app's folder) rendered
        /// with its model.
        /// </summary>
        public string Render(BaseAppController widget, WidgetMarkup markup)
        {
            if (markup.ViewPath == null)
            {
                return markup.Html;
            }

            var appId = widget.GetType().GetCustomAttribute<AppGuidAttribute>()?.Guid;

            return widget.RenderPartialViewToString(GetAppUrl(appId, markup.ViewPath.Replace('\\', '/')), markup.Model);
        }
    }
}
