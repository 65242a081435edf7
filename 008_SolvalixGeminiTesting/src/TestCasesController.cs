/*
 * Provides a widget on a plan item that lists the plan's test cases and offers an Add button that
 * creates a new case and links it to the plan. Caption builds the localized title and resolves the
 * id of the type tagged CASE for the issue's project template. It embeds that id and the plan id
 * in client script. Show builds a testing manager, loads the plan's cases and renders them through
 * the plancases view.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.UI;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure.Apps;
using Solvalix.Gemini.Models;

namespace Solvalix.Gemini.Testing
{
    [AppGuid("D074E9B2-4F1D-46D6-B594-192A562AB38A")]
    [AppControlGuid("598B4999-4C31-427D-9BBC-C84AD954E55A")]
    [AppAuthor("Solvalix")]
    [AppKey("Sentry")]
    [AppType(AppTypeEnum.Widget)]
    [AppName("Sentry")]
    [AppDescription("Sentry")]
    [AppRequiresConfigScreen(false)]
    [ValidateInput(false)]
    [OutputCache(Duration = 0, NoStore = false, Location = OutputCacheLocation.None)]
    public class TestCasesController : BaseAppController
    {
        protected TestingManager TestingManager;
        /// <summary>
        /// Caches the resolved CASE type id for this instance; zero means not yet found, so each
        /// Caption call retries the lookup until a match exists.
        /// </summary>
        private int _caseTypeId;

        /// <summary>
        /// Builds a successful result whose markup is the resource text for the key in the current
        /// user's language.
        /// </summary>
        private WidgetResult GetWidgetResult(string key)
        {
            WidgetResult widgetResult = new WidgetResult
            {
                Markup =
                {
                    Html = UserContext.ResourceManager.GetResource(UserContext.User.Entity.Language, key)
                },
                Success = true
            };

            return widgetResult;
        }

        public override WidgetResult Caption(IssueDto issue)
        {
            var widgetResult = GetWidgetResult(ResourceKeys.LinkedCases);

            if (issue != null)
            {
                if (_caseTypeId == 0)
                {
                    var allTypes = GeminiContext.Meta.TypeGet();

                    if (allTypes.Count > 0)
                    {
                        // Matching on both the CASE tag and the project's template means a case
                        // type from another template is never chosen; if nothing matches,
                        // _caseTypeId stays 0 and the script receives 0 as the type.
                        var type = allTypes.Find(t => t.Tag == "CASE" && issue.Project.TemplateId == t.TemplateId);

                        if (type != null)
                            _caseTypeId = type.Id;
                    }
                }

                // The script sets its callbacks before opening the add dialog. After creation, the
                // new id goes to linkCaseToPlan with this plan's id; once the form renders, its
                // Type field is set to the case type and a change is triggered. Doubled braces are
                // literal braces for string.Format, with {0} the plan id and {1} the case type id.
                widgetResult.Buttons.Add(
                    new AppButton("Add", "add", AppButtonStyle.Primary, string.Format(@" gemini_add.newItemCreatedCallback = function(id) {{ linkCaseToPlan(id, {0}); }}
                                                    gemini_add.hidePlan = true; gemini_add.hideProject = true;  gemini_commons.showAddItem(); 
                                                    gemini_add.newItemRenderedCallback = function(id) {{
                                                                        $('#inline-edit-form #Type').val({1}); 
                                                                        gemini_add.triggerChange($('#inline-edit-form #Type'));
                                                                         }}; return false; ", issue.Entity.Id, _caseTypeId)));
            }

            return widgetResult;
        }

        public override WidgetResult Show(IssueDto args = null)
        {
            // A new manager is built on every Show call from the controller's cache and contexts.
            TestingManager = new TestingManager(Cache, UserContext, GeminiContext);
            var result = new WidgetResult();
            var planId = args.Entity.Id;

            // Only the plan id is set; case and run stay null because the view covers the whole
            // plan.
            var testInfo = new BaseTestInfo
            {
                PlanId = planId,
                CaseId = null,
                RunId = null
            };

            List<TestCaseDto> cases = TestingManager.PlanCaseGetAll(planId);

            var caseInfo = new CaseInfo
            {
                Cases = cases,
                Info = testInfo
            };

            result.Markup = new WidgetMarkup(@"views\plancases.cshtml", caseInfo);
            result.Success = true;

            return result;
        }
    }
}
