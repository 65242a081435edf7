namespace GeminiHostExample
{
    using System;
    using System.IO;
    using System.Web.Mvc;
    using Solvalix.Foundation.Web.Mvc.Razor;
    using Solvalix.Gemini.Extensibility.Apps;

    public partial class AppHost
    {
        /// <summary>
        /// Renders the view an app answered with (a widget's view, or a page's), as the host does: the
        /// view file beside the app's dll, with its model. Null when the answer is no view.
        /// </summary>
        public static string RenderView(Type appType, object result)
        {
            var widget = result as WidgetResult;
            var page = result as ViewResult;
            var path = widget?.Markup.ViewPath ?? page?.ViewName;
            if (path == null)
            {
                return null;
            }

            var file = Path.Combine(Path.GetDirectoryName(appType.Assembly.Location), path.Replace('\\', '/'));

            return RazorCacheManager.Instance.Generate(null, file, File.ReadAllText(file), widget?.Markup.Model ?? page.Model, null, false);
        }
    }
}
