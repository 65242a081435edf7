namespace GeminiHostExample
{
    using System;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Web.Mvc;
    using System.Web.Routing;
    using Ionic.Zip;
    using Newtonsoft.Json;
    using Solvalix.Gemini;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Extensibility.Apps;
    using Solvalix.Gemini.Infrastructure;
    using Solvalix.Gemini.Infrastructure.Apps;

    /// <summary>
    /// The host's part: its state (repositories, cache, user), and the calls it makes into an app's
    /// controller for a url and the posted form.
    /// </summary>
    public class AppHost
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

        public BaseAppController Create(Type appType, NameValueCollection form)
        {
            GeminiApp.Start(Cache, Context, UserContext);

            var controller = (BaseAppController)Activator.CreateInstance(appType);
            var routeData = new RouteData();
            routeData.Values["controller"] = appType.Name;
            controller.ControllerContext = new ControllerContext(new RequestContext(new HostHttpContext(form), routeData), controller);
            controller.ValueProvider = new NameValueCollectionValueProvider(form, CultureInfo.InvariantCulture);

            return controller;
        }

        /// <summary>
        /// Calls the app's url: show, caption and configuration are the widget calls (form value
        /// "issue" names the current issue); any other url is the method marked [AppUrl(url)], its
        /// parameters bound from the form by MVC. Returns what the method returns.
        /// </summary>
        public object Call(Type appType, string url, NameValueCollection form)
        {
            var controller = Create(appType, form);
            var issueId = form["issue"];
            var issue = issueId == null ? null : controller.IssueManager.ConvertToDto(Context.Issues.Get(int.Parse(issueId)));

            switch (url.ToLowerInvariant())
            {
                case "show":
                    return controller.Show(issue);
                case "caption":
                    return controller.Caption(issue);
                case "configuration":
                    return controller.Configuration();
            }

            var method = appType.GetMethods().FirstOrDefault(m => string.Equals(m.GetCustomAttribute<AppUrlAttribute>()?.Url, url, StringComparison.OrdinalIgnoreCase));
            if (method == null)
            {
                throw new ArgumentException($"{appType.Name} has no url '{url}'.", nameof(url));
            }

            return new HostActionInvoker().Invoke(controller.ControllerContext, method.Name);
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
