// Stands in for the Gemini host's API: Solvalix.Gemini.Extensibility.Apps (app attributes and widget results).
namespace Solvalix.Gemini.Extensibility.Apps
{
    using System;

    /// <summary>
    /// What kind of app a class is.
    /// </summary>
    public enum AppTypeEnum
    {
        Config,
        Widget,
        Ticket,
        Listener,
        TimerJob,
        Plugin
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppTypeAttribute : Attribute
    {
        public AppTypeAttribute(AppTypeEnum type)
        {
            Type = type;
        }

        public AppTypeEnum Type { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppGuidAttribute : Attribute
    {
        public AppGuidAttribute(string guid)
        {
            Guid = guid;
        }

        public string Guid { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppControlGuidAttribute : Attribute
    {
        public AppControlGuidAttribute(string guid)
        {
            Guid = guid;
        }

        public string Guid { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppKeyAttribute : Attribute
    {
        public AppKeyAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppNameAttribute : Attribute
    {
        public AppNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppAuthorAttribute : Attribute
    {
        public AppAuthorAttribute(string author)
        {
            Author = author;
        }

        public string Author { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppDescriptionAttribute : Attribute
    {
        public AppDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AppRequiresConfigScreenAttribute : Attribute
    {
        public AppRequiresConfigScreenAttribute(bool required)
        {
            Required = required;
        }

        public bool Required { get; }
    }

    /// <summary>
    /// The url (below the app's route) that the host maps to the method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public partial class AppUrlAttribute : Attribute
    {
        public AppUrlAttribute(string url)
        {
            Url = url;
        }

        public string Url { get; }
    }

    /// <summary>
    /// What a widget call hands back to the host: HTML, or a view with its model.
    /// </summary>
    public partial class WidgetResult
    {
        public bool Success { get; set; }

        public WidgetMarkup Markup { get; set; } = new WidgetMarkup();
    }

    /// <summary>
    /// A widget's markup: plain HTML, or the path of a view and its model that the host renders.
    /// </summary>
    public partial class WidgetMarkup
    {
        public WidgetMarkup()
        {
        }

        public WidgetMarkup(string html)
        {
            Html = html;
        }

        public WidgetMarkup(string viewPath, object model)
        {
            ViewPath = viewPath;
            Model = model;
        }

        public string Html { get; set; }

        /// <summary>
        /// The view the host renders (relative to the app's folder), or null for plain HTML.
        /// </summary>
        public string ViewPath { get; set; }

        public object Model { get; set; }
    }
}
