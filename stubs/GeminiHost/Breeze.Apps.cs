// Stands in for the Gemini host's API: what the host gives Breeze's controllers, API controller, timer job and
// listener (Infrastructure.Apps/.Api/.TimerJobs, Extensibility.Events/.Apps, Models with ResourceKeys).
namespace Solvalix.Gemini.Infrastructure.Apps
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Web.Mvc;
    using Solvalix.Foundation.Commons.Enums;
    using Solvalix.Foundation.Web.Mvc.Razor;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Infrastructure.Managers;

    public abstract partial class BaseAppController
    {
        private UserManager m_UserManager;
        private MetaManager m_MetaManager;
        private TemplatedContentManager m_TemplatedContentManager;

        public UserManager UserManager
        {
            get { return m_UserManager ?? (m_UserManager = new UserManager(Cache, UserContext, GeminiContext)); }
        }

        public MetaManager MetaManager
        {
            get { return m_MetaManager ?? (m_MetaManager = new MetaManager(Cache, UserContext, GeminiContext)); }
        }

        public TemplatedContentManager TemplatedContentManager
        {
            get { return m_TemplatedContentManager ?? (m_TemplatedContentManager = new TemplatedContentManager(IssueManager)); }
        }

        public UserDto CurrentUser
        {
            get { return UserContext.User; }
        }

        /// <summary>
        /// The issue of the request (the url's issue id).
        /// </summary>
        public IssueDto CurrentIssue
        {
            get { return UserContext.Issue; }
        }

        /// <summary>
        /// What a widget shows in place of its content when the licence does not include the app.
        /// </summary>
        public string UnlicensedMessage
        {
            get { return $"{AppName}: not included in this licence."; }
        }

        /// <summary>
        /// The text of the resource key in the user's language (the stand-in has English only, see ResourceKeys).
        /// </summary>
        public string GetResource(string key, Resourcing resourcing = Resourcing.Resource)
        {
            return key;
        }

        /// <summary>
        /// The host's JSON answer for a failure with the message.
        /// </summary>
        public ContentResult JsonError(string message)
        {
            return JsonError(new Exception(message));
        }

        /// <summary>
        /// Starts a unit of work on the host's repositories; the stand-in's stores write at once.
        /// </summary>
        public void BeginTransaction()
        {
        }

        /// <summary>
        /// Ends the unit of work; the stand-in's stores have written already.
        /// </summary>
        public void CommitTransaction()
        {
        }

        /// <summary>
        /// Renders a partial view with the model: "~/App_Data/apps/{app folder}/..." is a file of the
        /// app (beside its dll), other "~/..." paths are the host's own views (beside the host's dll).
        /// </summary>
        public string RenderPartialViewToString(Controller controller, string viewPath, object model)
        {
            const string apps = "~/App_Data/apps/";
            string file;

            if (viewPath.StartsWith(apps, StringComparison.OrdinalIgnoreCase))
            {
                var inApp = viewPath.Substring(apps.Length);
                file = Path.Combine(Path.GetDirectoryName(controller.GetType().Assembly.Location), inApp.Substring(inApp.IndexOf('/') + 1));
            }
            else
            {
                file = Path.Combine(Path.GetDirectoryName(typeof(BaseAppController).Assembly.Location), viewPath.TrimStart('~', '/'));
            }

            return RazorCacheManager.Instance.Generate(null, file, global::System.IO.File.ReadAllText(file), model, null, false);
        }
    }
}

namespace Solvalix.Gemini.Infrastructure.Api
{
    using global::System;
    using global::System.Net;
    using global::System.Net.Http;
    using global::System.Web.Http;
    using global::System.Web.Http.Controllers;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Permissions;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Contracts.Caching;
    using Solvalix.Gemini.Infrastructure.Managers;

    /// <summary>
    /// The base of the apps' Web API controllers: the host's state and managers for the request, and its error answers.
    /// </summary>
    public abstract partial class BaseApiController : ApiController
    {
        protected BaseApiController()
        {
            Cache = GeminiApp.Cache();
            GeminiContext = GeminiApp.GeminiContext();
            UserContext = GeminiApp.UserContext();
            IssueManager = new IssueManager(Cache, UserContext, GeminiContext);
            UserManager = new UserManager(Cache, UserContext, GeminiContext);
        }

        public ICacheContainer Cache { get; }
        public IGeminiContext GeminiContext { get; }
        public UserContext UserContext { get; }
        public IssueManager IssueManager { get; }
        public UserManager UserManager { get; }

        public PermissionsManager PermissionsManager
        {
            get { return UserContext.PermissionsManager; }
        }

        public UserDto CurrentUser
        {
            get { return UserContext.User; }
        }

        /// <summary>
        /// Ends the request with 404 Not Found.
        /// </summary>
        public void NotifyNotFound(string message)
        {
            throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.NotFound) { ReasonPhrase = message });
        }

        /// <summary>
        /// Ends the request with 403 Forbidden.
        /// </summary>
        public void NotifyForbidden(string message)
        {
            throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.Forbidden) { ReasonPhrase = message });
        }

        /// <summary>
        /// Ends the request with 500 and the exception's message.
        /// </summary>
        public void NotifyError(Exception exception)
        {
            throw new HttpResponseException(new HttpResponseMessage(HttpStatusCode.InternalServerError) { ReasonPhrase = exception.Message });
        }
    }

    /// <summary>
    /// Lets only a signed-in user of the host call the action.
    /// </summary>
    public partial class AuthorizeApiAttribute : AuthorizeAttribute
    {
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            return GeminiApp.UserContext()?.User != null;
        }
    }
}

namespace Solvalix.Gemini.Infrastructure.TimerJobs
{
    using global::System;
    using global::System.Reflection;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Extensibility.Apps;
    using Solvalix.Gemini.Infrastructure.Managers;

    /// <summary>
    /// How often a timer job runs: a cron text, or every so many hours and minutes.
    /// </summary>
    public partial class TimerJobSchedule
    {
        public TimerJobSchedule()
        {
        }

        public TimerJobSchedule(int minutes)
        {
            IntervalInMinutes = minutes;
        }

        public string Cron { get; set; }
        public int? IntervalInHours { get; set; }
        public int? IntervalInMinutes { get; set; }
    }

    /// <summary>
    /// An app the host runs on a schedule.
    /// </summary>
    public abstract partial class TimerJob
    {
        /// <summary>
        /// The app's [AppGuid].
        /// </summary>
        public string AppGuid
        {
            get { return GetType().GetCustomAttribute<AppGuidAttribute>()?.Guid; }
        }

        public abstract bool Run(IssueManager issueManager);

        public abstract void Shutdown();

        /// <summary>
        /// Stores the job's schedule under its app guid.
        /// </summary>
        public virtual void SetInterval(IGlobalConfigurationWidgetStore dataStore, TimerJobSchedule schedule)
        {
            dataStore.Save(AppGuid, schedule);
        }

        /// <summary>
        /// The job's stored schedule, or null.
        /// </summary>
        public virtual TimerJobSchedule GetInterval(IGlobalConfigurationWidgetStore dataStore)
        {
            return dataStore.Get<TimerJobSchedule>(AppGuid)?.Value;
        }

        /// <summary>
        /// Writes to the host's log (standard error).
        /// </summary>
        public void LogDebugMessage(string message)
        {
            Console.Error.WriteLine($"{DateTime.UtcNow:u} {GetType().Name}: {message}");
        }

        public void LogException(Exception exception)
        {
            Console.Error.WriteLine($"{DateTime.UtcNow:u} {GetType().Name}: {exception}");
        }
    }
}

namespace Solvalix.Gemini.Extensibility.Events
{
    using global::System.Collections.Generic;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;

    /// <summary>
    /// An issue event: the issue and the host's urls (the first is the base url).
    /// </summary>
    public partial class IssueDtoEventArgs
    {
        public IssueDto Issue { get; set; }

        public List<Pair<string, string>> GeminiUrls { get; set; } = new List<Pair<string, string>>();
    }

    /// <summary>
    /// An app the host calls on issue events; each event does nothing unless the app overrides it.
    /// </summary>
    public abstract partial class AbstractIssueListener
    {
        /// <summary>
        /// After an issue is created with everything it holds.
        /// </summary>
        public virtual void AfterCreateFull(IssueDtoEventArgs args)
        {
        }
    }
}

namespace Solvalix.Gemini.Extensibility.Apps
{
    /// <summary>
    /// The icon the host shows for the app.
    /// </summary>
    [global::System.AttributeUsage(global::System.AttributeTargets.Class)]
    public partial class AppIconAttribute : global::System.Attribute
    {
        public AppIconAttribute(string icon)
        {
            Icon = icon;
        }

        public string Icon { get; }
    }

    /// <summary>
    /// An app's own routes, registered by the host at start.
    /// </summary>
    public partial interface IAppRoutes
    {
        void RegisterRoutes(System.Web.Routing.RouteCollection routes);
    }
}

namespace Solvalix.Gemini.Models
{
    using global::System.Web.Mvc;
    using Solvalix.Gemini.Commons.Dto;

    /// <summary>
    /// The base of the host's view models.
    /// </summary>
    public partial class BaseModel
    {
    }

    /// <summary>
    /// The issue page's model.
    /// </summary>
    public partial class ViewIssueModel : BaseModel
    {
        public ViewIssueModel()
        {
        }

        public ViewIssueModel(IssueDto issue)
        {
            Issue = issue;
        }

        public IssueDto Issue { get; set; }

        /// <summary>
        /// The visibility groups a new comment may get.
        /// </summary>
        public SelectList Groups { get; set; }
    }

    /// <summary>
    /// Keys of the host's texts. The stand-in has English only: a key is its English text.
    /// </summary>
    public static partial class ResourceKeys
    {
        public const string MissingData = "Missing data";
        public const string New = "New";
        public const string EmailReply = "Email Reply";
    }
}
