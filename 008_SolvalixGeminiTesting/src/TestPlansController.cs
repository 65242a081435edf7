/*
 * Shows which test plans include the current test case. Show loads the plans that contain the
 * case. If there are none and the issue's type has an empty tag, it instead loads plans associated
 * with the issue. The result is rendered through the caseplans view, and the testing manager is
 * created lazily and kept for the instance.
 */
using System.Web.Mvc;
using System.Web.UI;
using Solvalix.Foundation.Commons.Enums;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure.Apps;
using Solvalix.Gemini.Models;

namespace Solvalix.Gemini.Testing
{
    [AppRequiresConfigScreen(false)]
    [AppKey("Sentry")]
    [OutputCache(Duration = 0, NoStore = false, Location = OutputCacheLocation.None)]
    [AppGuid("D074E9B2-4F1D-46D6-B594-192A562AB38A")]
    [AppControlGuid("15627A0F-5AD2-4D35-BF24-60D678F59354")]
    [AppAuthor("Solvalix")]
    [AppType(AppTypeEnum.Widget)]
    [AppName("Sentry")]
    [AppDescription("Sentry")]
    [ValidateInput(false)]
    public class TestPlansController : BaseAppController
    {
        private TestingManager _testingManager;

        private TestingManager TestingManager
        {
            get { return _testingManager ?? (_testingManager = new TestingManager(Cache, UserContext, GeminiContext)); }
            set { _testingManager = value; }
        }

        public override WidgetResult Caption(IssueDto issue)
        {
            // The caption is the TestPlans resource text, looked up through Resourcing.Resource.
            return new WidgetResult { Success = true, Markup = new WidgetMarkup(GetResource(ResourceKeys.TestPlans, Resourcing.Resource)) };
        }

        public override WidgetResult Show(IssueDto args = null)
        {
            var result = new WidgetResult();

            var issueId = args.Entity.Id;

            // The issue id is passed as CaseId even when the fallback below loads plans for an
            // issue whose type has no tag.
            var baseTestInfo = new BaseTestInfo
            {
                PlanId = null,
                CaseId = issueId,
                RunId = null
            };

            var plans = TestingManager.CasePlansGetAll(issueId, true);

            // The fallback runs only when no plans were found; an issue of a tagged type with no
            // plans keeps the empty list.
            if (plans.Count == 0)
            {
                var issueType = MetaManager.TypeGet(args.Entity.TypeId);

                if (issueType.Entity.Tag.IsEmpty())
                {
                    plans = TestingManager.IssuePlansGetAll(issueId);
                }
            }

            var planInfo = new PlanInfo
            {
                Info = baseTestInfo,
                Plans = plans
            };

            result.Markup = new WidgetMarkup("views\\caseplans.cshtml", planInfo);

            result.Success = true;

            return result;
        }
    }
}
