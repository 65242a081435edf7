/*
 * Renders the run player widget for a test plan: a combo box for choosing a run, plus the plan
 * with each case's steps loaded. The list starts with a New Run entry, then a Pending group of
 * runs whose pass result is unset, then a Failed header that gets at most one run. The testing
 * manager is created lazily on first use and kept for the controller instance. The player view
 * appears only when the license summary reports the app licensed; otherwise an unlicensed message
 * replaces it.
 */
using System.Linq;
using System.Web.Mvc;
using System.Web.UI;
using Solvalix.Foundation.Commons.Enums;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure.Apps;
using Solvalix.Gemini.Models;

namespace Solvalix.Gemini.Testing
{
    [AppGuid("D074E9B2-4F1D-46D6-B594-192A562AB38A")]
    [AppControlGuid("EFEE5D50-7DF6-49C3-9D69-E7EFC1AFEF72")]
    [AppKey("Sentry")]
    [AppAuthor("Solvalix")]
    [AppName("Sentry")]
    [OutputCache(Duration = 0, NoStore = false, Location = OutputCacheLocation.None)]
    [AppType(AppTypeEnum.Widget)]
    [AppDescription("Sentry")]
    [AppRequiresConfigScreen(false)]
    [ValidateInput(false)]
    public class TestGeminiPlayerController : BaseAppController
    {
        private TestingManager _testingManager;

        private TestingManager TestingManager
        {
            // Creates the manager on first access from the controller's cache and contexts; the
            // setter lets a caller replace it.
            get { return _testingManager ?? (_testingManager = new TestingManager(Cache, UserContext, GeminiContext)); }
            set { _testingManager = value; }
        }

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
            var widgetResult = GetWidgetResult(ResourceKeys.TestStepRunner);

            return widgetResult;
        }

        public override WidgetResult Show(IssueDto args = null)
        {
            var result = new WidgetResult();
            var planId = args.Entity.Id;

            var allRuns = TestingManager.PlanRunGetAll(planId);

            var runModel = new ComboBoxFieldModel();

            runModel.Id = "PendingRun";

            // The order of this list is the display order in the combo box.
            var values = new System.Collections.Generic.List<ListItem>();

            // The New Run option has id 0 and is preselected, so the player starts a fresh run
            // unless the user picks an existing one.
            values.Add(new ListItem
            {
                IsHeaderOnly = false,
                IsOptionGroup = false,
                IsSelected = true,
                ItemId = "0",
                ItemLabel = GetResource(ResourceKeys.NewRun),
                ItemText = GetResource(ResourceKeys.NewRun),
                Disabled = false
            });

            // A run whose HasPassed has no value has no result yet and counts as pending.
            var pendingRuns = allRuns.Where(p => !p.Entity.HasPassed.HasValue).ToList();

            // Both group headers share ItemId 1; they label the rows that follow rather than
            // standing for runs.
            values.Add(new ListItem
            {
                IsHeaderOnly = true,
                IsOptionGroup = true,
                IsSelected = false,
                ItemId = "1",
                ItemLabel = GetResource(ResourceKeys.Pending),
                ItemText = GetResource(ResourceKeys.Pending),
                Disabled = false
            });

            foreach (var pendingRun in pendingRuns)
            {
                values.Add(new ListItem
                {
                    IsHeaderOnly = false,
                    IsOptionGroup = false,
                    IsSelected = false,
                    ItemId = pendingRun.BindingValue,
                    ItemLabel = pendingRun.BindingText,
                    ItemText = pendingRun.BindingText,
                    Disabled = false
                });
            }

            // Holds runs whose HasPassed is set and false, that is, runs marked as not passed.
            var completedRuns = allRuns.Where(p => p.Entity.HasPassed != null && !p.Entity.HasPassed.Value).ToList();

            values.Add(new ListItem
            {
                IsHeaderOnly = true,
                IsOptionGroup = true,
                IsSelected = false,
                ItemId = "1",
                ItemLabel = GetResource(ResourceKeys.Failed),
                ItemText = GetResource(ResourceKeys.Failed),
                Disabled = false
            });

            // At most one not-passed run is listed: the last one, and only if the last of all runs
            // is itself not passed. For runs [failed A, pending B] nothing is added, because B has
            // no result; for [pending B, failed A], A is listed.
            if (completedRuns.Count > 0)
            {
                var mostRecentPending = allRuns.Last();
                var mostRecentCompleted = completedRuns.Last();

                if (!mostRecentPending.Entity.HasPassed == true && mostRecentPending.Entity.HasPassed != null)
                {
                    values.Add(new ListItem
                    {
                        IsHeaderOnly = false,
                        IsOptionGroup = false,
                        IsSelected = false,
                        ItemId = mostRecentCompleted.BindingValue,
                        ItemLabel = mostRecentCompleted.BindingText,
                        ItemText = mostRecentCompleted.BindingText,
                        Disabled = false
                    });
                }
            }

            runModel.Values = values;

            // Info carries only the plan id; the run is chosen later from the combo box.
            var model = new TestRunModel
            {
                Info = new BaseTestInfo
                {
                    PlanId = planId
                },
                RunModel = runModel,
                Plan = TestingManager.PlanGet(planId, true)
            };

            // Steps are loaded with a separate manager call for each case in the plan.
            model.Plan.TestCases.ForEach(c => c.Steps = TestingManager.CaseStepGetAll(c.Id));

            // The plan is valid to run only if at least one step exists across all its cases; a
            // plan whose cases all lack steps is not.
            model.ValidToRun = model.Plan.TestCases.SelectMany(c => c.Steps).Any();

            // The result is marked successful in both branches; the license check only chooses
            // which markup is returned.
            if (GeminiApp.LicenseSummary.HasSentry())
            {
                result.Markup = new WidgetMarkup(@"views\runplayer.cshtml", model);
            }
            else
            {
                result.Markup = new WidgetMarkup(UnlicensedMessage);
            }

            result.Success = true;
            return result;
        }
    }
}
