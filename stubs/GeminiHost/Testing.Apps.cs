// Stands in for the Gemini host's API: the app surface the Testing app calls (Solvalix.Gemini.Extensibility.Apps
// and .Events, Infrastructure.Apps/.Helpers, Models, the licence's Sentry check), no more.
namespace Solvalix.Gemini.Extensibility.Apps
{
    using System.Collections.Generic;
    using System.Web.Mvc;
    using System.Web.Routing;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Business;
    using Solvalix.Gemini.Contracts.Caching;

    /// <summary>
    /// The keys of the host's licensed apps.
    /// </summary>
    public static partial class AppKeyConstants
    {
        public const string Sentry = "Sentry";
    }

    /// <summary>
    /// A widget whose fields an issue import can fill.
    /// </summary>
    public partial interface IWidgetImportField
    {
        List<WidgetImportField> GetImportFields();

        bool ImportField(ItemWidgetArguments args, List<Pair<string, string>> idValue);
    }

    /// <summary>
    /// A field an import can fill, of an app's widget.
    /// </summary>
    public partial class WidgetImportField
    {
        public string AppId { get; set; }

        public string ControlId { get; set; }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }
    }

    /// <summary>
    /// The request's state and the issue a widget call is about, outside a controller.
    /// </summary>
    public partial class ItemWidgetArguments
    {
        public ICacheContainer Cache { get; set; }

        public UserContext UserContext { get; set; }

        public IGeminiContext GeminiContext { get; set; }

        public IssueDto Item { get; set; }
    }

    /// <summary>
    /// Where on the item page a widget shows.
    /// </summary>
    public enum WidgetLocation
    {
    }

    public enum AppButtonStyle
    {
        Primary
    }

    /// <summary>
    /// A button the host shows with a widget's caption; Script runs when it is clicked.
    /// </summary>
    public partial class AppButton
    {
        public AppButton(string text, string id, AppButtonStyle style, string script)
        {
            Text = text;
            Id = id;
            Style = style;
            Script = script;
        }

        public string Text { get; }

        public string Id { get; }

        public AppButtonStyle Style { get; }

        public string Script { get; }
    }

    public partial class WidgetResult
    {
        public List<AppButton> Buttons { get; set; } = new List<AppButton>();
    }

    public partial class WidgetMarkup
    {
        public WidgetMarkup(string viewPath, object model, ViewDataDictionary viewData) : this(viewPath, model)
        {
            ViewData = viewData;
        }

        /// <summary>
        /// Extra values for the view.
        /// </summary>
        public ViewDataDictionary ViewData { get; set; }
    }
}

namespace Solvalix.Gemini.Extensibility.Events
{
    using System;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Contracts.Business;

    /// <summary>
    /// An issue the host changed, with the issue before the change.
    /// </summary>
    public partial class IssueDtoEventArgs
    {
        public IssueDto Previous { get; set; }

        public IGeminiContext Context { get; set; }
    }

    /// <summary>
    /// An issue record the host changed.
    /// </summary>
    public partial class IssueEventArgs
    {
        public Issue Entity { get; set; }

        public IGeminiContext Context { get; set; }
    }

    /// <summary>
    /// The host's events that apps subscribe to.
    /// </summary>
    public partial class GeminiEventDispatcher
    {
        public static GeminiEventDispatcher Instance { get; } = new GeminiEventDispatcher();

        /// <summary>
        /// An issue was copied (Previous the original, Issue the copy).
        /// </summary>
        public event Func<IssueDtoEventArgs, IssueDto> CopyIssueCompleteEvent;

        public event Action<IssueEventArgs> AfterIssueDeletedEvent;

        /// <summary>
        /// Raised by the host when it has copied an issue; each subscriber gets the copy in turn.
        /// </summary>
        public IssueDto CopyIssueComplete(IssueDtoEventArgs args)
        {
            foreach (Func<IssueDtoEventArgs, IssueDto> handler in CopyIssueCompleteEvent?.GetInvocationList() ?? new Delegate[0])
            {
                args.Issue = handler(args) ?? args.Issue;
            }

            return args.Issue;
        }

        /// <summary>
        /// Raised by the host when it has deleted an issue.
        /// </summary>
        public void AfterIssueDeleted(IssueEventArgs args)
        {
            AfterIssueDeletedEvent?.Invoke(args);
        }
    }
}

namespace Solvalix.Gemini
{
    public partial class LicenseSummary
    {
        /// <summary>
        /// Whether the licence includes the test manager (Sentry); unlicensed here.
        /// </summary>
        public bool HasSentry()
        {
            return false;
        }
    }
}

namespace Solvalix.Gemini.Infrastructure.Apps
{
    using System.Web.Mvc;
    using Solvalix.Gemini.Infrastructure.Managers;

    public abstract partial class BaseAppController
    {
        private ProjectManager m_ProjectManager;
        private CustomFieldManager m_CustomFieldManager;

        public ProjectManager ProjectManager
        {
            get { return m_ProjectManager ?? (m_ProjectManager = new ProjectManager(Cache, UserContext, GeminiContext)); }
        }

        public CustomFieldManager CustomFieldManager
        {
            get { return m_CustomFieldManager ?? (m_CustomFieldManager = new CustomFieldManager(Cache, UserContext, GeminiContext)); }
        }

        /// <summary>
        /// The host's JSON answer for a failure without a message.
        /// </summary>
        public ContentResult JsonError()
        {
            return JsonContent(new { Success = false, Message = (string)null, Result = (object)null });
        }

        /// <summary>
        /// Renders the view (an app's or the host's, see RenderPartialViewToString(controller, ..)) with the model.
        /// </summary>
        public string RenderPartialViewToString(string viewPath, object model)
        {
            return RenderPartialViewToString(this, viewPath, model);
        }
    }
}

namespace Solvalix.Gemini.Models
{
    using System.Collections.Generic;

    public static partial class ResourceKeys
    {
        public const string ItemsTested = "Items Tested";
        public const string TestStepRunner = "Test Step Runner";
        public const string NewRun = "New Run";
        public const string Pending = "Pending";
        public const string Passed = "Passed";
        public const string Failed = "Failed";
        public const string Inactive = "Inactive";
        public const string LinkedCases = "Linked Cases";
        public const string TestSteps = "Test Steps";
        public const string ItemCases = "Item Cases";
        public const string TestPlans = "Test Plans";
        public const string PlanItems = "Plan Items";
        public const string RunHistory = "Run History";
    }

    /// <summary>
    /// A drop-down list: its element id and its entries.
    /// </summary>
    public partial class ComboBoxFieldModel
    {
        public string Id { get; set; }

        public List<ListItem> Values { get; set; }
    }

    /// <summary>
    /// An entry of a drop-down list (or a group header).
    /// </summary>
    public partial class ListItem
    {
        public bool IsHeaderOnly { get; set; }

        public bool IsOptionGroup { get; set; }

        public bool IsSelected { get; set; }

        public string ItemId { get; set; }

        public string ItemLabel { get; set; }

        public string ItemText { get; set; }

        public bool Disabled { get; set; }
    }
}
