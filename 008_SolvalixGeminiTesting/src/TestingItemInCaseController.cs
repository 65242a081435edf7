/*
 * Renders a widget that lists the cases returned by TestingManager.ItemLinkedCaseGetAll for the
 * current issue. The widget's caption is localized text looked up in the user's language. Show
 * passes the issue's Id to the manager and hands the result to the itemcases.cshtml view inside a
 * CaseInfo model. The manager is created lazily, the first time it is needed.
 */
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure.Apps;
using Solvalix.Gemini.Models;
using System.Web.Mvc;

namespace Solvalix.Gemini.Testing
{
    [AppType(AppTypeEnum.Widget)]
    [AppGuid("D074E9B2-4F1D-46D6-B594-192A562AB38A")]
    [AppControlGuid("FA6EA42D-8D67-4763-86F5-E8745FBF3DC6")]
    [AppAuthor("Solvalix")]
    [AppName("Sentry")]
    [AppDescription("Sentry")]
    [AppRequiresConfigScreen(false)]
    [OutputCache(Duration = 0, Location = System.Web.UI.OutputCacheLocation.None, NoStore = false)]
    [ValidateInput(false)]
    [AppKey(AppKeyConstants.Sentry)]
    public class TestingItemInCaseController : BaseAppController
    {
        private TestingManager _testingManager;        
        /// <summary>
        /// Built on first access from the controller's Cache, UserContext and GeminiContext, then
        /// reused; assigning through the setter beforehand replaces that construction.
        /// </summary>
        private TestingManager TestingManager
        {
            get
            {
                if (_testingManager == null)
                {
                    _testingManager = new TestingManager(Cache, UserContext, GeminiContext);
                }

                return _testingManager;
            }
            set
            {
                _testingManager = value;
            }
        }

        private WidgetResult GetWidgetResult(string key)
        {
            // Fetches the resource text for the key in the current user's language and returns it
            // as HTML markup already marked successful.
            var widgetResult = new WidgetResult { Markup = { Html = UserContext.ResourceManager.GetResource(UserContext.User.Entity.Language, key) }, Success = true };
            return widgetResult;
        }

        public override WidgetResult Caption(IssueDto issue)
        {
            return GetWidgetResult(ResourceKeys.ItemCases);
        }

        public override WidgetResult Show(IssueDto args = null)
        {
            var cases = TestingManager.ItemLinkedCaseGetAll(args.Id);

            var result = new WidgetResult();

            // The view expects the cases wrapped in a CaseInfo model rather than the bare
            // collection.
            var model = new CaseInfo() { Cases = cases };

            result.Markup = new WidgetMarkup(@"views\itemcases.cshtml", model);

            result.Success = true;

            return result;
        }
    }
}
