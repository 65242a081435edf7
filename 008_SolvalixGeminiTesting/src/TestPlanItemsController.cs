/*
 * Shows a widget listing the items linked to any test case in a plan, and keeps testing data in
 * step with issue copies and deletions. The first constructed instance subscribes two handlers to
 * the global event dispatcher. A static flag and a lock make that happen once per application
 * domain. On delete, case or plan test records are removed according to the issue type's tag. On
 * copy, plan mappings, case steps, linked items and plan memberships are duplicated onto the new
 * issue.
 */
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Web.UI;
using Solvalix.Foundation.Commons.Enums;
using Solvalix.Gemini.Commons;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Extensibility.Events;
using Solvalix.Gemini.Infrastructure.Apps;
using Solvalix.Gemini.Infrastructure.Managers;
using Solvalix.Gemini.Models;
using System.Linq;

namespace Solvalix.Gemini.Testing
{
    [AppGuid("D074E9B2-4F1D-46D6-B594-192A562AB38A")]
    [AppControlGuid("D8DECEB7-BA6D-4A3F-A4A7-C79A5A5585BA")]
    [AppAuthor("Solvalix")]
    [AppKey("Sentry")]
    [AppName("Sentry")]
    [OutputCache(Duration = 0, NoStore = false, Location = OutputCacheLocation.None)]
    [AppType(AppTypeEnum.Widget)]
    [AppDescription("Sentry")]
    [AppRequiresConfigScreen(false)]
    [ValidateInput(false)]
    public class TestPlanItemsController : BaseAppController
    {
        /// <summary>
        /// Set once the handlers are attached; being static, it is shared by every controller
        /// instance.
        /// </summary>
        private static bool _eventRegistered = false;
        private static object _syncObject = new object();

        private TestingManager _testingManager;

        private TestingManager TestingManager
        {
            get { return _testingManager ?? (_testingManager = new TestingManager(Cache, UserContext, GeminiContext)); }
            set { _testingManager = value; }
        }

        /// <summary>
        /// Double-checked locking: the unlocked test skips the lock once registration is done. The
        /// test inside the lock stops two threads that both passed the first check from subscribing
        /// twice, which would run each handler twice per event.
        /// </summary>
        public TestPlanItemsController()
        {
            if (!_eventRegistered)
            {
                lock (_syncObject)
                {
                    if (!_eventRegistered)
                    {
                        // The delegates are bound to this first instance, which the dispatcher
                        // then keeps referenced; later instances rely on those same subscriptions.
                        GeminiEventDispatcher.Instance.CopyIssueCompleteEvent += Instance_CopyIssueCompleteEvent;
                        GeminiEventDispatcher.Instance.AfterIssueDeletedEvent += Instance_DeleteTestCasesEvent;
                        _eventRegistered = true;
                    }
                }
            }
        }
        
        /// <summary>
        /// Looks up the deleted issue's type and removes test data only for types tagged CASE or
        /// PLAN; other or unknown types are ignored. The tag comparison here is exact and
        /// case-sensitive.
        /// </summary>
        public void Instance_DeleteTestCasesEvent(IssueEventArgs args)
        {
            var allTypes = args.Context.Meta.TypeGet();

            if (allTypes.Count == 0)
                return;

            var issueType = allTypes.Find(t => t.Id == args.Entity.TypeId);

            if (issueType == null)
                return;

            if (issueType.Tag == "CASE")
                args.Context.Tests.TestCaseDelete(args.Entity.Id);
            else if (issueType.Tag == "PLAN")
                args.Context.Tests.TestPlanDelete(args.Entity.Id);
        }    

        /// <summary>
        /// args.Previous is the source issue and args.Issue the new copy. The source is returned
        /// when its type cannot be found; otherwise the copy is returned.
        /// </summary>
        private IssueDto Instance_CopyIssueCompleteEvent(IssueDtoEventArgs args)
        {
            // The manager is rebuilt from the app-wide cache and user context plus the event's
            // context, replacing any manager already held by this instance.
            TestingManager = new TestingManager(GeminiApp.Cache(), GeminiApp.UserContext(), args.Context);

            var issueType = args.Context.Meta.TypeGet().Find(t => t.Id == args.Previous.Entity.TypeId);

            if (issueType == null)
                return args.Previous;

            // Tags are compared ignoring case, so "plan" and "PLAN" both match.
            if (string.Compare(issueType.Tag, "PLAN", StringComparison.InvariantCultureIgnoreCase) == 0 
                && string.Compare(issueType.Tag, "PLAN", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                var mappings = args.Context.Tests.GetTestPlanTestCaseMappings(args.Previous.Entity.Id);

                if (mappings != null && mappings.Count > 0)
                {
                    foreach (TestPlanTestCase mapping in mappings)
                    {
                        // The fetched mapping object is reused with the copy's plan id and a
                        // zeroed Id, then passed to create.
                        mapping.TestPlanId = args.Issue.Entity.Id;
                        mapping.Id = 0;

                        args.Context.Tests.TestPlanTestCaseMappingCreate(mapping);
                    }
                }
            }
            else if (string.Compare(issueType.Tag, "CASE", StringComparison.InvariantCultureIgnoreCase) == 0
                && string.Compare(issueType.Tag, "CASE", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // A copied case gets its own steps, linked items and plan memberships, duplicated
                // from the source case in that order.
                var allSteps = TestingManager.CaseStepGetAll(args.Previous.Entity.Id);

                if (allSteps != null && allSteps.Count > 0)
                {
                    foreach (var step in allSteps)
                    {
                        step.TestCaseId = args.Issue.Entity.Id;
                        step.Id = 0;

                        TestingManager.CaseStepCreate(step);
                    }
                }

                var items = TestingManager.CaseLinkedItemGetAll(args.Previous.Entity.Id);

                if (items != null && items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        // Links are recreated as id pairs: the copy's id with each linked item's
                        // id.
                        TestingManager.CaseLinkedItemCreate(args.Issue.Entity.Id, item.Entity.Id);
                    }
                }

                // For each plan that holds the source case, the source's mapping is copied so the
                // new case joins the same plans.
                var plans = TestingManager.CasePlansGetAll(args.Previous.Entity.Id, false);
                
                if (plans != null && plans.Count > 0)
                {
                    foreach (TestPlan plan in plans)
                    {
                        var mappings = args.Context.Tests.GetTestPlanTestCaseMappings(plan.Item.Entity.Id);

                        if (mappings.Count > 0)
                        {
                            // Only the mapping for the source case is copied; other cases in that
                            // plan are left alone.
                            var mapping = mappings.Find(s => s.TestCaseId == args.Previous.Entity.Id);

                            if (mapping != null)
                            {
                                mapping.TestCaseId = args.Issue.Entity.Id;
                                mapping.Id = 0;

                                args.Context.Tests.TestPlanTestCaseMappingCreate(mapping);
                            }
                        }
                    }
                }
            }

            return args.Issue;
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
            var widgetResult = GetWidgetResult(ResourceKeys.PlanItems);

            return widgetResult;
        }

        /// <summary>
        /// Gathers only the items linked to the plan's cases, not any links on the plan itself, and
        /// passes the plan alongside them.
        /// </summary>
        public override WidgetResult Show(IssueDto args = null)
        {
            var result = new WidgetResult();
            var planId = args.Entity.Id;

            var testInfo = new BaseTestInfo
            {
                PlanId = planId,
                CaseId = null,
                RunId = null
            };

            var plan = TestingManager.PlanGet(planId, false);

            var allCases = TestingManager.PlanCaseGetAll(planId);

            var otherItems = new List<IssueDto>();

            // One manager call is made per case, so an item linked to several cases is added once
            // for each and deduplicated below.
            foreach (var testCase in allCases)
            {
                var items = TestingManager.CaseLinkedItemGetAll(testCase.Entity.Id);

                otherItems.AddRange(items);
            }

            var planInfo = new PlanInfo
            {
                Items = otherItems.Distinct(),
                Info = testInfo,
                Plan = plan
            };

            result.Markup = new WidgetMarkup(@"views\planitems.cshtml", planInfo);
            result.Success = true;

            return result;
        }
    }
}
