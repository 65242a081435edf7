namespace GeminiHostExample
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Net.Http;
    using System.Text;
    using System.Web.Http;
    using System.Web.Mvc;
    using System.Web.Routing;
    using Ionic.Zip;
    using Newtonsoft.Json;
    using Solvalix.Gemini;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Extensibility.Apps;
    using Solvalix.Gemini.Extensibility.Events;
    using Solvalix.Gemini.Infrastructure;
    using Solvalix.Gemini.Infrastructure.Apps;
    using Solvalix.Gemini.Infrastructure.Managers;
    using Solvalix.Gemini.Infrastructure.TimerJobs;

    /// <summary>
    /// The host's part: its state (repositories, cache, user), and the calls it makes into an app's
    /// controller for a url and the posted form.
    /// </summary>
    public partial class AppHost
    {
        public AppHost(string url)
        {
            Context = new GeminiContext();
            UserContext = new UserContext() { Url = url, User = new UserDto() { Entity = new User() { Id = 1, Username = "admin" } } };
        }

        public CacheContainer Cache { get; } = new CacheContainer();

        public GeminiContext Context { get; }

        public UserContext UserContext { get; }

        /// <summary>
        /// Makes the app's controller for one request with these form values.
        /// </summary>
        public T Create<T>(NameValueCollection form) where T : BaseAppController, new()
        {
            return (T)Create(typeof(T), form);
        }

        public BaseAppController Create(Type appType, NameValueCollection form, string method = "POST", string url = null, IList<HostPostedFile> files = null)
        {
            GeminiApp.Start(Cache, Context, UserContext);

            var controller = (BaseAppController)Activator.CreateInstance(appType);
            var routeData = new RouteData();
            routeData.Values["controller"] = appType.Name;
            var request = new HostHttpContext(form, method, new Uri($"{UserContext.Url}/apps/{appType.Name}/{url}"), files);
            ((HostHttpRequest)request.Request).Referrer = Referrer;
            controller.ControllerContext = new ControllerContext(new RequestContext(request, routeData), controller);
            controller.ValueProvider = new NameValueCollectionValueProvider(form, CultureInfo.InvariantCulture);

            return controller;
        }

        /// <summary>
        /// Calls the app's url: show, caption and configuration are the widget calls (form value
        /// "issue" names the current issue); any other url is the method marked [AppUrl(url)], where a
        /// {name} part of the url takes any value (an issueid makes that issue the current one), its
        /// parameters bound from the form and those values by MVC. Returns what the method returns.
        /// </summary>
        public object Call(Type appType, string url, NameValueCollection form, string method = "POST", IList<HostPostedFile> files = null)
        {
            var values = new NameValueCollection(form);
            UserContext.Issue = null;
            var issueId = form["issue"];
            var issue = issueId == null ? null : new IssueManager(Cache, UserContext, Context).Get(int.Parse(issueId));

            switch (url.ToLowerInvariant())
            {
                case "show":
                    return Create(appType, values, method, url, files).Show(issue);
                case "caption":
                    return Create(appType, values, method, url, files).Caption(issue);
                case "configuration":
                    return Create(appType, values, method, url, files).Configuration();
            }

            var action = appType.GetMethods().FirstOrDefault(m => Match(m.GetCustomAttribute<AppUrlAttribute>()?.Url, url, values));
            if (action == null)
            {
                return CallRoute(appType.Assembly, url, form, files);
            }

            if (values["issueid"] != null)
            {
                UserContext.Issue = new IssueManager(Cache, UserContext, Context).Get(int.Parse(values["issueid"]));
            }

            var controller = Create(appType, values, method, url, files);

            return new HostActionInvoker().Invoke(controller.ControllerContext, action.Name);
        }

        /// <summary>
        /// Whether the url fits the [AppUrl] pattern; the {name} parts' values go into values.
        /// </summary>
        private static bool Match(string pattern, string url, NameValueCollection values)
        {
            var parts = (pattern ?? string.Empty).Split('/');
            var given = url.Split('/');
            if (pattern == null || parts.Length != given.Length)
            {
                return false;
            }

            var found = new NameValueCollection();
            for (var i = 0; i < parts.Length; i++)
            {
                if (parts[i].StartsWith("{") && parts[i].EndsWith("}"))
                {
                    found[parts[i].Trim('{', '}')] = given[i];
                }
                else if (!string.Equals(parts[i], given[i], StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }

            values.Add(found);
            return true;
        }

        /// <summary>
        /// Calls the app's Web API as the host's web server does: the routes the app registers
        /// (IAppRoutes) pick the controller and action for the method and url; the action's parameters
        /// come from the route's values, or (an object) from the JSON body. An HttpResponseException
        /// gives its response.
        /// </summary>
        public object CallApi(Assembly app, string method, string url, string body)
        {
            var route = Route(app, new HostHttpContext(new NameValueCollection(), method, new Uri(new Uri("http://localhost/"), url)));
            if (route == null)
            {
                throw new ArgumentException($"No route for {method} {url}.", nameof(url));
            }

            GeminiApp.Start(Cache, Context, UserContext);
            var controllerType = app.GetTypes().Single(t => t.Name == route.Values["controller"] + "Controller");
            var action = controllerType.GetMethod((string)route.Values["action"]);
            var arguments = action.GetParameters().Select(p => route.Values.ContainsKey(p.Name)
                ? Convert.ChangeType(route.Values[p.Name], p.ParameterType, CultureInfo.InvariantCulture)
                : JsonConvert.DeserializeObject(body ?? "null", p.ParameterType)).ToArray();

            try
            {
                return action.Invoke(Activator.CreateInstance(controllerType), arguments);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is HttpResponseException)
            {
                return ((HttpResponseException)ex.InnerException).Response;
            }
        }

        /// <summary>
        /// The route that the routes the app registers (IAppRoutes) give the request, or null.
        /// </summary>
        private static RouteData Route(Assembly app, HostHttpContext request)
        {
            var routes = new RouteCollection() { RouteExistingFiles = true };
            foreach (var type in app.GetTypes().Where(t => typeof(IAppRoutes).IsAssignableFrom(t) && !t.IsAbstract))
            {
                ((IAppRoutes)Activator.CreateInstance(type)).RegisterRoutes(routes);
            }

            return routes.GetRouteData(request);
        }

        /// <summary>
        /// Runs the app's timer job once, as the host's scheduler does.
        /// </summary>
        public bool RunTimerJob(Assembly app)
        {
            GeminiApp.Start(Cache, Context, UserContext);
            var job = (TimerJob)Activator.CreateInstance(app.GetTypes().Single(t => typeof(TimerJob).IsAssignableFrom(t) && !t.IsAbstract));

            return job.Run(new IssueManager(Cache, UserContext, Context));
        }

        /// <summary>
        /// Tells the app's issue listener that the issue was created, as the host does after a create.
        /// </summary>
        public void IssueCreated(Assembly app, int issueId)
        {
            GeminiApp.Start(Cache, Context, UserContext);
            var listener = (AbstractIssueListener)Activator.CreateInstance(app.GetTypes().Single(t => typeof(AbstractIssueListener).IsAssignableFrom(t) && !t.IsAbstract));
            var args = new IssueDtoEventArgs() { Issue = new IssueManager(Cache, UserContext, Context).Get(issueId) };
            args.GeminiUrls.Add(new Pair<string, string>(UserContext.Url, UserContext.Url));

            listener.AfterCreateFull(args);
        }

        /// <summary>
        /// What the host sends back, as text: JSON, a file's name and (for a zip) its entries, or a
        /// widget's HTML or view and model.
        /// </summary>
        public static string Describe(object result)
        {
            var content = result as ContentResult;
            if (content != null)
            {
                return content.Content;
            }

            var file = result as FileStreamResult;
            if (file != null)
            {
                var text = new StringBuilder($"file {file.FileDownloadName} ({file.ContentType})\n");
                using (var zip = ReadZip(file))
                {
                    foreach (var entry in zip)
                    {
                        text.Append($"-- {entry.FileName}\n{ReadEntry(entry)}");
                    }
                }

                return text.ToString();
            }

            var bytes = result as FileContentResult;
            if (bytes != null)
            {
                return $"file {bytes.FileDownloadName} ({bytes.ContentType}, {bytes.FileContents.Length} bytes)";
            }

            var view = result as ViewResult;
            if (view != null)
            {
                return $"view {view.ViewName}, model: {JsonConvert.SerializeObject(view.Model)}";
            }

            var response = result as HttpResponseMessage;
            if (response != null)
            {
                return $"HTTP {(int)response.StatusCode} {response.ReasonPhrase}";
            }

            if (!(result is WidgetResult))
            {
                return result as string ?? JsonConvert.SerializeObject(result);
            }

            var widget = (WidgetResult)result;

            return widget.Markup.ViewPath == null
                ? $"success {widget.Success}, html: {widget.Markup.Html}"
                : $"success {widget.Success}, view {widget.Markup.ViewPath}, model: {JsonConvert.SerializeObject(widget.Markup.Model)}";
        }

        /// <summary>
        /// Reads the downloaded zip (and closes the app's file stream).
        /// </summary>
        public static ZipFile ReadZip(FileStreamResult file)
        {
            var bytes = new MemoryStream();
            using (file.FileStream)
            {
                file.FileStream.CopyTo(bytes);
            }

            bytes.Position = 0;

            return ZipFile.Read(bytes);
        }

        public static string ReadEntry(ZipEntry entry)
        {
            using (var reader = new StreamReader(entry.OpenReader()))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// MVC's own action call, without the filters the host's pipeline adds.
        /// </summary>
        private class HostActionInvoker : ControllerActionInvoker
        {
            public object Invoke(ControllerContext context, string actionName)
            {
                var action = GetControllerDescriptor(context).FindAction(context, actionName);

                return action.Execute(context, GetParameterValues(context, action));
            }
        }
    }
}
