// Stands in for the Gemini host's API: Solvalix.Gemini.Infrastructure.Apps.BaseAppController (the base of the apps' MVC controllers).
namespace Solvalix.Gemini.Infrastructure.Apps
{
    using System;
    using System.Reflection;
    using System.Web.Mvc;
    using Newtonsoft.Json;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Contracts.Caching;
    using Solvalix.Gemini.Extensibility.Apps;
    using Solvalix.Gemini.Infrastructure.Managers;

    /// <summary>
    /// An app's controller: the host's state and managers for the current request, the app's
    /// attributes, and the host's JSON answers.
    /// </summary>
    public abstract partial class BaseAppController : Controller
    {
        /// <summary>
        /// Takes the running host's cache, repositories and user, and makes the managers on them.
        /// </summary>
        protected BaseAppController()
        {
            Cache = GeminiApp.Cache();
            GeminiContext = GeminiApp.GeminiContext();
            UserContext = GeminiApp.UserContext();
            IssueManager = new IssueManager(Cache, UserContext, GeminiContext);
        }

        public ICacheContainer Cache { get; protected set; }

        public IGeminiContext GeminiContext { get; protected set; }

        public UserContext UserContext { get; protected set; }

        public IssueManager IssueManager { get; protected set; }

        /// <summary>
        /// The app's [AppName].
        /// </summary>
        public string AppName
        {
            get { return GetType().GetCustomAttribute<AppNameAttribute>()?.Name; }
        }

        /// <summary>
        /// The app's [AppDescription].
        /// </summary>
        public string AppDescription
        {
            get { return GetType().GetCustomAttribute<AppDescriptionAttribute>()?.Description; }
        }

        /// <summary>
        /// The widget's body; an app that shows nothing answers unsuccessful.
        /// </summary>
        public virtual WidgetResult Show(IssueDto issue = null)
        {
            return new WidgetResult();
        }

        /// <summary>
        /// The widget's caption.
        /// </summary>
        public virtual WidgetResult Caption(IssueDto issue = null)
        {
            return new WidgetResult();
        }

        /// <summary>
        /// The app's configuration screen.
        /// </summary>
        public virtual WidgetResult Configuration()
        {
            return new WidgetResult();
        }

        /// <summary>
        /// The host's JSON answer for success: {"Success":true,"Message":..,"Result":data}.
        /// </summary>
        public ContentResult JsonSuccess(object data = null, string message = null)
        {
            return JsonContent(new { Success = true, Message = message, Result = data });
        }

        /// <summary>
        /// The host's JSON answer for a failure: {"Success":false,"Message":the exception's message}.
        /// </summary>
        public ContentResult JsonError(Exception exception)
        {
            return JsonContent(new { Success = false, Message = exception.Message, Result = (object)null });
        }

        /// <summary>
        /// Writes the exception to the host's log (standard error).
        /// </summary>
        public void LogException(Exception exception)
        {
            Console.Error.WriteLine($"{DateTime.UtcNow:u} {GetType().Name}: {exception}");
        }

        private static ContentResult JsonContent(object value)
        {
            return new ContentResult() { Content = JsonConvert.SerializeObject(value), ContentType = "application/json" };
        }
    }
}
