namespace GeminiHostExample
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Web.Mvc;
    using Solvalix.Gemini;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Extensibility.Apps;
    using Solvalix.Gemini.Extensibility.Events;
    using Solvalix.Gemini.Infrastructure.Managers;

    /// <summary>
    /// The host's part for the urls an app maps itself (IAppRoutes), for the issue copies and deletes
    /// it tells the apps about, and for the item imports it hands them.
    /// </summary>
    public partial class AppHost
    {
        private static readonly MethodInfo m_Initialize = typeof(Controller).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// The page the following requests come from (their referrer), or null.
        /// </summary>
        public Uri Referrer { get; set; }

        /// <summary>
        /// Calls an url of the routes the app registers (IAppRoutes), as the host's web server does: the
        /// route names the controller and the action, its values join the form, and the controller is
        /// initialized as MVC does before the action runs.
        /// </summary>
        public object CallRoute(Assembly app, string url, NameValueCollection form, IList<HostPostedFile> files = null)
        {
            var route = Route(app, new HostHttpContext(form, "POST", new Uri(new Uri("http://localhost/"), url)));
            if (route == null || !(route.RouteHandler is MvcRouteHandler))
            {
                throw new ArgumentException($"No page route for {url}.", nameof(url));
            }

            var values = new NameValueCollection(form);
            foreach (var value in route.Values.Where(v => v.Key != "controller" && v.Key != "action"))
            {
                values[value.Key] = Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            }

            // An item page's request (issueid) is about that issue.
            UserContext.Issue = values["issueid"] == null ? null : new IssueManager(Cache, UserContext, Context).Get(int.Parse(values["issueid"]));
            var controller = Create(app.GetTypes().Single(t => t.Name == route.Values["controller"] + "Controller"), values, "POST", url, files);
            m_Initialize.Invoke(controller, new object[] { controller.ControllerContext.RequestContext });

            return new HostActionInvoker().Invoke(controller.ControllerContext, (string)route.Values["action"]);
        }

        /// <summary>
        /// Copies the issue as the host's copy does (a new issue of the same project and type) and tells
        /// the apps (CopyIssueCompleteEvent); returns the copy.
        /// </summary>
        public IssueDto CopyIssue(int issueId)
        {
            GeminiApp.Start(Cache, Context, UserContext);
            var issues = new IssueManager(Cache, UserContext, Context);
            var original = issues.Get(issueId);
            var copy = issues.Create(new Solvalix.Gemini.Commons.Entity.Issue()
            {
                ProjectId = original.Entity.ProjectId, TypeId = original.Entity.TypeId, Title = original.Entity.Title, Description = original.Entity.Description, ReportedBy = UserContext.User.Entity.Id
            });

            return GeminiEventDispatcher.Instance.CopyIssueComplete(new IssueDtoEventArgs() { Issue = copy, Previous = original, Context = Context });
        }

        /// <summary>
        /// The host's import of one item (issueId): of the imported values, in their order, those the
        /// app names among its import fields go to its ImportField (IWidgetImportField).
        /// </summary>
        public bool ImportFields(Type app, int issueId, List<Pair<string, string>> values)
        {
            var importer = (IWidgetImportField)Create(app, new NameValueCollection());
            var ids = importer.GetImportFields().Select(f => f.Id).ToList();
            var args = new ItemWidgetArguments() { Cache = Cache, UserContext = UserContext, GeminiContext = Context, Item = new IssueManager(Cache, UserContext, Context).Get(issueId) };

            return importer.ImportField(args, values.FindAll(v => ids.Contains(v.Key)));
        }

        /// <summary>
        /// Deletes the issue as the host does (the apps hear of it through AfterIssueDeletedEvent).
        /// </summary>
        public void DeleteIssue(int issueId)
        {
            GeminiApp.Start(Cache, Context, UserContext);
            new IssueManager(Cache, UserContext, Context).Delete(issueId);
        }
    }
}
