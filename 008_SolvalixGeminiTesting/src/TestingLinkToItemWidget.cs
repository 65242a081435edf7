/*
 * Renders a widget for a test case that lists the issues returned by
 * TestingManager.CaseLinkedItemGetAll for that case's Id. It carries the same AppGuid as the
 * item-cases widget but its own AppControlGuid. The caption is localized text for
 * ResourceKeys.ItemsTested. Show builds a BaseTestInfo context from the case Id and sends it,
 * together with the issue list, to caseitems.cshtml as an IssuesInfo model.
 */
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Meta;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure.Apps;
using Solvalix.Gemini.Models;
using Solvalix.Gemini.Models.ApiModels;
using System.Web.Mvc;

namespace Solvalix.Gemini.Testing
{
    [AppKey(AppKeyConstants.Sentry)]
    [AppName("Sentry")]
    [AppDescription("Sentry")]
    [AppRequiresConfigScreen(false)]
    [AppAuthor("Solvalix")]
    [AppGuid("D074E9B2-4F1D-46D6-B594-192A562AB38A")]
    [AppControlGuid("617F1435-C0AA-48E6-B6A9-2C1F756E02A6")]
    [ValidateInput(false)]
    [OutputCache(Duration = 0, Location = System.Web.UI.OutputCacheLocation.None, NoStore = false)]
    [AppType(AppTypeEnum.Widget)]

    public class TestingLinkToItemWidget : BaseAppController
    {
        private TestingManager _testingManager;

        /// <summary>
        /// Created on first use from the controller's Cache, UserContext and GeminiContext, then
        /// reused for later calls.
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
            // Looks up the key's text in the current user's language and wraps it as successful
            // HTML markup.
            var widgetResult = new WidgetResult { Markup = { Html = UserContext.ResourceManager.GetResource(UserContext.User.Entity.Language, key) }, Success = true };
            return widgetResult;
        }

        public override WidgetResult Caption(IssueDto issue = null)
        {
            return GetWidgetResult(ResourceKeys.ItemsTested);
        }

        public override WidgetResult Show(IssueDto issue = null)
        {
            WidgetResult result = new WidgetResult();

            var id = issue.Id;

            // The context names only the case, so RunId and PlanId stay null.
            var info = new BaseTestInfo() { CaseId = id, RunId = null, PlanId = null };

            var list = TestingManager.CaseLinkedItemGetAll(id);

            // The view receives the linked issues together with the case context in a single
            // IssuesInfo model.
            var models = new IssuesInfo() { Issues = list, Info = info };

            result.Markup = new WidgetMarkup(@"views\caseitems.cshtml", models);

            result.Success = true;

            return result;
        }
    }
}
