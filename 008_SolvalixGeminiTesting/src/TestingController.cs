/*
 * Serves a widget app that keeps test plans, test cases, case steps and test runs on top of
 * issues. Initialize caches the ids of issue types tagged PLAN and CASE. Configuration and the
 * type-creation action at the end set up those types and their custom fields for a project
 * template. Step, link and case-mapping actions change data, then return re-rendered widget markup
 * for the issue they just reloaded. Run, RunPass, RunFail and RunReset form a loop: each result
 * call saves a step and then calls Run again, and Run builds the player view through
 * BuildRunnerInfo. State crosses requests only through the static _failedRuns map; TestingManager
 * is created lazily for each controller instance and is often replaced. UpdateRunStatus and
 * UpdateRunCaseStatus turn run counts into an HTML table and store it in a "Run Status" custom
 * field.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Solvalix.Foundation.Commons.Enums;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Foundation.Utility.Helpers;
using Solvalix.Gemini.Commons;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Commons.Meta;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure;
using Solvalix.Gemini.Infrastructure.Apps;
using Solvalix.Gemini.Infrastructure.Helpers;
using Solvalix.Gemini.Infrastructure.Managers;
using Solvalix.Gemini.Models;
using Newtonsoft.Json;
using HtmlHelper = Solvalix.Foundation.Utility.Helpers.HtmlHelper;

namespace Solvalix.Gemini.Testing
{
    //---------------------------------------------------------------------------------------------
    // Main Controller
    //---------------------------------------------------------------------------------------------
    [ValidateInput(false)]
    [AppName("Sentry")]
    [AppGuid("D074E9B2-4F1D-46D6-B594-192A562AB38A")]
    [AppControlGuid("ACE2F8B3-C724-444F-9B72-B8B2137DDA16")]
    [OutputCache(Duration = 0, Location = System.Web.UI.OutputCacheLocation.None)]
    [AppType(AppTypeEnum.Widget)]
    [AppKey("Sentry")]     //optional to get a custom screen   
    [AppAuthor("Example Author")]
    [AppDescription("Sentry")]
    [AppRequiresConfigScreen(true)]
    public class TestingController : BaseAppController, IWidgetImportField
    {
        /// <summary>
        /// Backing field for the lazy TestingManager property. ImportField fills it from its
        /// arguments' cache and contexts rather than from the controller's own.
        /// </summary>
        private TestingManager _testingManager = null;
        /// <summary>
        /// The runs copied from a failed run, which play its steps again. Kept by run, as the pass
        /// and fail calls of each user's run read it after the call that made the copy.
        /// </summary>
        private static readonly ConcurrentDictionary<int, bool> _failedRuns = new ConcurrentDictionary<int, bool>();
        /// <summary>
        /// Ids of every issue type whose tag is exactly "PLAN", in any template. Initialize fills
        /// it, so it is null before Initialize runs. ItemFind leaves these types out of its search.
        /// </summary>
        private List<int> PlanTypeId
        {
            get;
            set;
        }
        /// <summary>
        /// Ids of every issue type tagged exactly "CASE". CaseFind limits its search to these
        /// types, and ItemFind leaves them out.
        /// </summary>
        private List<int> CaseTypeId
        {
            get;
            set;
        }


        #region System


        /// <summary>
        /// Calls the base first so that MetaManager is ready, then loads all issue types once per
        /// controller instance. The tag test here is case-sensitive, unlike the copy lookups in the
        /// type-creation action.
        /// </summary>
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            base.Initialize(requestContext);

            List<Solvalix.Gemini.Commons.Dto.IssueTypeDto> IssueType = base.MetaManager.TypeGetAll();

            // Example: types {5,"PLAN"}, {6,"CASE"} and {7,"BUG"} give PlanTypeId [5] and
            // CaseTypeId [6].
            PlanTypeId = IssueType.FindAll(t => t.Entity.Tag == "PLAN").Select(t => t.Entity.Id).ToList();
            CaseTypeId = IssueType.FindAll(t => t.Entity.Tag == "CASE").Select(t => t.Entity.Id).ToList();
        }


        /// <summary>
        /// Builds the settings model for two dropdowns. One lists templates that can still receive
        /// the test types. The other lists templates that already have both types, so their screens
        /// can be copied.
        /// </summary>
        public override WidgetResult Configuration()
        {
            WidgetResult result = new WidgetResult();
            CreateSentryModel GetTempletes;
            MetaManager _metaManager;
            
            GetTempletes = new CreateSentryModel();

            // Builds its own MetaManager from Cache, UserContext and the context instead of using
            // base.MetaManager.
            _metaManager = new MetaManager(Cache, UserContext, GeminiContext);

            List<IssueTypeDto> ListIssueType= _metaManager.TypeGetAll();

            //----------------------------Get PLAN and CASE-------------------------
            List<IssueTypeDto> PlanType = ListIssueType.FindAll(t => t.Entity.Tag == "PLAN");
            List<IssueTypeDto> CaseType = ListIssueType.FindAll(t => t.Entity.Tag == "CASE");
            //----------------------------------------------------------------------

            //----------------------------Get Project Templete---------------------------------
            List<InstalledProjectTemplate> ProjectTemplete = GeminiContext.ProjectTemplates.GetAll();

            //Filter PLAN and CASE
            ProjectTemplete.RemoveAll(t => PlanType.Find(p=>p.Entity.TemplateId==t.Id)!=null && CaseType.Find(c => c.Entity.TemplateId == t.Id) != null);

            // The removal above drops only templates that have both a PLAN and a CASE type. A
            // template with just one of the two stays selectable. The placeholder with Id 0 is put
            // first so that it is preselected.
            ProjectTemplete.Insert(0, new InstalledProjectTemplate { Id = 0, Name = "Select" });
            // Binds Id as the option value and Name as the text, with 0 selected.
            GetTempletes.Templates =new SelectList(ProjectTemplete, "Id", "Name", 0);            
            //---------------------------------------------------------------------------------

            // ---------------------------------------------------------------------------------
            //      Get templates that already have plan and case added               
            // ---------------------------------------------------------------------------------
            List<InstalledProjectTemplate> AddedTagScreen = GeminiContext.ProjectTemplates.GetAll().FindAll
                (
                t => PlanType.Find(
                                p => p.Entity.TemplateId == t.Id
                            ) != null && CaseType.Find(
                                                    c => c.Entity.TemplateId == t.Id) != null
                );
            // Uses the same both-types test as the removal above, so the two lists split the
            // templates between them. Id 0 matches the CopyScreen == 0 branch of the type-creation
            // action, which uses the default screens.
            AddedTagScreen.Insert(0, new InstalledProjectTemplate { Id = 0, Name = "None" });
            GetTempletes.ScreenTemplates = new SelectList(AddedTagScreen, "Id", "Name", 0);
            // ---------------------------------------------------------------------------------
            result.Success = true;
            // The path is relative to the app's own folder.
            result.Markup = new WidgetMarkup("views\\Settings.cshtml", GetTempletes);

            return result;
        }

        #endregion System

        #region Item

        /// <summary>
        /// Creates the manager on the first get, from the controller's Cache, UserContext and
        /// context. Many actions assign a new instance through the setter before they use it, which
        /// replaces any earlier one.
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
            set { _testingManager = value; }
        }

        //---------------------------------------------------------------------------------------------
        // Sidebar Captions
        //---------------------------------------------------------------------------------------------
        public override WidgetResult Caption(IssueDto issue)
        {
            // The sidebar caption is the localized TestSteps resource.
            return new WidgetResult { Success = true, Markup = new WidgetMarkup(GetResource(ResourceKeys.TestSteps)) };            
        }


        //---------------------------------------------------------------------------------------------
        // Sidebar Markup
        //---------------------------------------------------------------------------------------------
        public override WidgetResult Show(IssueDto args = null)
        {
            WidgetResult result = new WidgetResult();

            // The shown issue is taken to be the test case, so the info carries only CaseId, with
            // no plan or run.
            int caseId = args.Entity.Id;
            BaseTestInfo info = new BaseTestInfo { PlanId = null, CaseId = caseId, RunId = null };

            List<TestCaseStep> stepsCase = TestingManager.CaseStepGetAll(caseId);

            // Latest stored result for each step of this case, used to show pass or fail marks
            // next to the step definitions.
            IEnumerable<TestRunStep> history = TestingManager.CaseStepGetLatestStepResults(caseId);

            stepsCase.ForEach(s =>
            {
                // SingleOrDefault allows at most one latest result per step id; two results for
                // one step would throw InvalidOperationException. Steps with no history keep their
                // own HasPassed.
                TestRunStep step = history.SingleOrDefault(h => h.StepId == s.Id);
                if (step != null)
                {
                    s.HasPassed = step.HasPassed;
                }
            });
            
            StepInfo data = new StepInfo { Steps = stepsCase, Info = info };

            result.Markup = new WidgetMarkup("views\\casesteps.cshtml", data);
            result.Success = true; 

            return result;
        }
       
        /// <summary>
        /// Offers two text import fields, a step and an expected result. ImportField pairs them by
        /// these Id strings.
        /// </summary>
        public List<WidgetImportField> GetImportFields()
        {
            return new List<WidgetImportField> { new WidgetImportField { AppId = "D074E9B2-4F1D-46D6-B594-192A562AB38A", ControlId = "ACE2F8B3-C724-444F-9B72-B8B2137DDA16", Id = "TestCaseStep", Name = "Test Case Step", Type = "T" },
                                                 new WidgetImportField { AppId = "D074E9B2-4F1D-46D6-B594-192A562AB38A", ControlId = "ACE2F8B3-C724-444F-9B72-B8B2137DDA16", Id = "TestCaseExpectResult", Name = "Test Case Expect Result", Type = "T" }
            };
        }

        /// <summary>
        /// Walks the imported key/value pairs in order and creates one case step for each
        /// TestCaseStep entry. The entry that directly follows it is used as its expected result
        /// when its key is TestCaseExpectResult. Returns true whatever was created.
        /// </summary>
        public bool ImportField(ItemWidgetArguments args, List<Pair<string, string>> idValue)
        {
            // Uses the cache and contexts carried by the widget arguments, not the controller's
            // own.
            if (_testingManager == null)
            {
                _testingManager = new TestingManager(args.Cache, args.UserContext, args.GeminiContext);
            }

            // index is the position in idValue and is used for the look-ahead. sep is the
            // StepOrder of the next created step; it starts at 1 and grows only when a step is
            // created, so skipped blank entries leave no gaps.
            int index = 0;
            int sep = 1;
            foreach (var field in idValue)
            {
                var description = string.Empty;
                var expectResult = string.Empty;

                if (string.Compare(field.Key, "TestCaseStep",StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    description = field.Value;
                    // Example: [("TestCaseStep","Open"), ("TestCaseExpectResult","Shown"),
                    // ("TestCaseStep","Close")] gives step 1 "Open"/"Shown" and step 2 "Close"/"".
                    // Key matching ignores case. The expected-result entry itself is also visited
                    // by the loop, but it matches no branch and only moves index on.
                    expectResult = index + 1 < idValue.Count && string.Compare(idValue[index + 1].Key, "TestCaseExpectResult",StringComparison.InvariantCultureIgnoreCase) == 0
                                        ? idValue[index + 1].Value 
                                        : string.Empty;

                    // An entry with both texts blank creates nothing. index still moves on before
                    // continue, so the look-ahead stays aligned with the current entry.
                    if (description.IsEmpty() && expectResult.IsEmpty())
                    {
                        index++;
                        continue;
                    }

                    // Script tags are removed from both texts. The author is the importing user,
                    // and the case is the item in the arguments.
                    TestCaseStep testCaseStep = new TestCaseStep
                                            {
                                                Created = DateTime.UtcNow,
                                                Description = TextHelper.RemoveScriptTags(description),
                                                ExpectedResult = TextHelper.RemoveScriptTags(expectResult),
                                                CreatedBy = args.UserContext.User.Entity.Id,
                                                TestCaseId = args.Item.Entity.Id,
                                                Revised = DateTime.UtcNow,
                                                StepOrder = sep++
                                            };

                    // Goes through the property, which returns the field filled above when it was
                    // null.
                    TestingManager.CaseStepCreate(testCaseStep);
                    
                }

                index++;
            }
            return true;
        }
        #endregion Item
        #region webmethods
        /// <summary>
        /// Creates a step through the context's Tests service with the given title as its
        /// description.
        /// </summary>
        public ContentResult StepAdd(int caseId, string title, string expected)
        {
            TestCaseStep newstep = new TestCaseStep
            {
                Created = DateTime.UtcNow,
                Description = title,
                ExpectedResult = expected,
                CreatedBy = UserContext.User.Entity.Id,
                TestCaseId = caseId,
                Revised = DateTime.UtcNow
            };

            GeminiContext.Tests.TestCaseStepCreate(newstep);

            // Reloads the case and stores it on UserContext.Issue before passing it to the widget
            // re-render, so the returned markup includes the change.
            UserContext.Issue = IssueManager.Get(caseId, false);

            // The two ids are the same pair as the AppGuid and AppControlGuid attributes, so this
            // re-renders this widget's step list.
            return JsonSuccess(AppManager.Instance.ItemContentWidgetsOnShow(this, UserContext, GeminiContext, Cache, UserContext.Issue, "D074E9B2-4F1D-46D6-B594-192A562AB38A", "ACE2F8B3-C724-444F-9B72-B8B2137DDA16"));
        }

        public ContentResult StepDelete(int caseId, int stepId)
        {
            // Uses a local manager rather than the TestingManager property.
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            manager.CaseStepDelete(stepId);

            UserContext.Issue = IssueManager.Get(caseId, false);

            return JsonSuccess(AppManager.Instance.ItemContentWidgetsOnShow(this, UserContext, GeminiContext, Cache, UserContext.Issue, "D074E9B2-4F1D-46D6-B594-192A562AB38A", "ACE2F8B3-C724-444F-9B72-B8B2137DDA16"));
        }

        public ContentResult StepReorder(int caseId, string ordered)
        {
            // ordered is a JSON array of step ids in their new order. Example: "[12,9,15]" gives
            // step 12 order 1, step 9 order 2 and step 15 order 3.
            List<int> steps = JsonConvert.DeserializeObject<List<int>>(ordered);

            TestingManager = new TestingManager(Cache, UserContext, GeminiContext);

            List<TestCaseStep> cases = TestingManager.CaseStepGetAll(caseId);

            int index = 1;

            // Each step is saved one by one. A step of the case that is missing from the array
            // keeps its old StepOrder.
            foreach (int id in steps)
            {
                TestCaseStep step = cases.Find(x => x.Id == id);
                step.StepOrder = index++;

                TestingManager.CaseStepUpdate(step);
            }

            UserContext.Issue = IssueManager.Get(caseId, false);

            return JsonSuccess(AppManager.Instance.ItemContentWidgetsOnShow(this, UserContext, GeminiContext, Cache, UserContext.Issue, "D074E9B2-4F1D-46D6-B594-192A562AB38A", "ACE2F8B3-C724-444F-9B72-B8B2137DDA16"));
        }

        /// <summary>
        /// property picks which text changes: "step" sets Description and "expected" sets
        /// ExpectedResult. Any other value throws before anything is saved.
        /// </summary>
        public ContentResult StepSaveProperty(string property, int id, string value)
        {
            TestCaseStep step = GeminiContext.Tests.TestCaseStepGet(id);

            switch (property)
            {
                case "step":
                    step.Description = value;
                    break;

                case "expected":
                    step.ExpectedResult = value;
                    break;

                default:
                    throw new Exception("Unknown field");
            }

            GeminiContext.Tests.TestCaseStepUpdate(step);

            // The stored value is left as sent. Only the response is HTML-encoded and passed
            // through ConvertTextToHtmlNewLine for display.
            return Content(HtmlHelper.ConvertTextToHtmlNewLine(HttpUtility.HtmlEncode(value)));
        }

        /// <summary>
        /// Reads the same two property names as StepSaveProperty and throws on any other. The
        /// stored text is HTML-encoded before the helper turns it into text.
        /// </summary>
        public ContentResult StepGetProperty(string property, int id)
        {
            TestCaseStep step = GeminiContext.Tests.TestCaseStepGet(id);

            switch (property)
            {
                case "step":
                    return Content(HtmlHelper.ConvertHtmlToText2(HttpUtility.HtmlEncode(step.Description)));

                case "expected":
                    return Content(HtmlHelper.ConvertHtmlToText2(HttpUtility.HtmlEncode(step.ExpectedResult)));

                default:
                    throw new Exception("Unknown field");
            }
        }

        /// <summary>
        /// Searches issues that can be linked to a case. Plan and case types are left out, and
        /// issues already linked to this case are removed from the results.
        /// </summary>
        public ContentResult ItemFind(int caseId, string term)
        {
            IssuesFilter filter = new IssuesFilter();
            filter.UserId = UserContext.User.Entity.Id;
            filter.SearchKeywords = term;
            // Every type id that is neither a plan nor a case type, joined with "|". Example:
            // types [5,6,7,8] with plan [5] and case [6] give "7|8". The union is rebuilt for each
            // type checked.
            filter.Types = base.MetaManager.TypeGetAll().Select(t => t.Entity.Id)
                                        .Where(t => !PlanTypeId.Union(CaseTypeId).Contains(t))
                                        .ToArray().ToDelimited("|");

            List<IssueDto> issues = IssueManager.GetIssues(filter, 50);

            // The linked-item lookup is skipped when the search found nothing.
            if (issues.Count > 0)
            {
                TestingManager = new TestingManager(Cache, UserContext, GeminiContext);

                List<IssueDto> linkedIssues = TestingManager.CaseLinkedItemGetAll(caseId);

                if (linkedIssues.Count > 0)
                {
                    issues.RemoveAll(f => linkedIssues.Any(s => s.Entity.Id == f.Entity.Id));
                }
            }

            // The JSON pairs are value = title and data = issue key; ItemLink takes that key back
            // as issueKey.
            return JsonSuccess(issues.Select(i => new { value = i.Title, data = i.IssueKey }));
        }

        /// <summary>
        /// Turns the issue key into an id and links the issue to the case. The re-render uses a
        /// different control id from the step list, and ItemUnlink uses the same one.
        /// </summary>
        public ContentResult ItemLink(int caseId, string issueKey)
        {
            TestingManager = new TestingManager(Cache, UserContext, GeminiContext);

            TestingManager.CaseLinkedItemCreate(caseId, issueKey.GetIssueId());
            
            UserContext.Issue = IssueManager.Get(caseId, false);

            return JsonSuccess(AppManager.Instance.ItemContentWidgetsOnShow(this, UserContext, GeminiContext, Cache, UserContext.Issue, "D074E9B2-4F1D-46D6-B594-192A562AB38A", "617F1435-C0AA-48E6-B6A9-2C1F756E02A6"));
        }

        /// <summary>
        /// Takes the numeric issue id rather than the key that ItemLink takes.
        /// </summary>
        public ContentResult ItemUnlink(int caseId, int issueId)
        {
            TestingManager = new TestingManager(Cache, UserContext, GeminiContext);

            TestingManager.CaseLinkedItemDelete(caseId, issueId);
            
            UserContext.Issue = IssueManager.Get(caseId, false);

            return JsonSuccess(AppManager.Instance.ItemContentWidgetsOnShow(this, UserContext, GeminiContext, Cache, UserContext.Issue, "D074E9B2-4F1D-46D6-B594-192A562AB38A", "617F1435-C0AA-48E6-B6A9-2C1F756E02A6"));
        }

        /// <summary>
        /// Finds case-typed issues that match the search text and are not already in the plan, then
        /// renders them with the _plancases partial view.
        /// </summary>
        public ContentResult CaseFind(int planId, string match)
        {
            IssuesFilter filter = new IssuesFilter { Types = CaseTypeId.ToDelimited("|"), UserId = UserContext.User.Entity.Id, SearchKeywords = match };

            TestingManager = new TestingManager(Cache, UserContext, GeminiContext);

            List<TestCaseDto> planCases = TestingManager.PlanCaseGetAll(planId);

            // The query is lazy. It runs at ToList below, and the plan's case ids are selected
            // again for each issue it checks.
            IEnumerable<IssueDto> issues = IssueManager.GetIssues(filter, 50).Where(f => !planCases.Select(c => c.Entity.Id).Contains(f.Id));

            // When there is no search text, the list is limited with Take(50).
            if (match.IsEmpty())
            {
                issues = issues.Take(50);
            }

            string markup = RenderPartialViewToString(AppManager.Instance.GetAppUrl("D074E9B2-4F1D-46D6-B594-192A562AB38A","views/_plancases.cshtml"), issues.ToList());

            return JsonSuccess(new { markup = markup });
        }

        /// <summary>
        /// Case ids come from the form field "data[]" as a comma-separated list, from caseId, or
        /// from both. Example: data[] = "3,4" and caseId = 7 map cases 3, 4 and 7 to the plan. With
        /// neither, nothing is created, but the plan is still re-rendered.
        /// </summary>
        public ContentResult CaseLink(int planId, int caseId = 0)
        {
            TestingManager = new TestingManager(Cache, UserContext, GeminiContext);

            string formsCaseIds = Request.Form["data[]"];

            if (formsCaseIds.HasValue() || caseId > 0)
            {
                List<int> caseIds = new List<int>();

                if (formsCaseIds.HasValue())
                {
                    caseIds = formsCaseIds.SplitEntries(',');
                }

                if (caseId > 0)
                {
                    caseIds.Add(caseId);
                }

                foreach (int id in caseIds)
                {
                    TestPlanTestCase planTestCaseMapping = new TestPlanTestCase
                    {
                        Created = DateTime.UtcNow,
                        CreatedBy = UserContext.User.Entity.Id,
                        TestPlanId = planId,
                        TestCaseId = id,
                        Revised = DateTime.UtcNow
                    };

                    TestingManager.TestPlanTestCaseMappingCreate(planTestCaseMapping);
                }
            }

            // Reloads the plan and re-renders its case list control; CaseUnlink uses the same
            // control id in its default branch.
            UserContext.Issue = IssueManager.Get(planId, false);

            return JsonSuccess(AppManager.Instance.ItemContentWidgetsOnShow(this, UserContext, GeminiContext, Cache, UserContext.Issue, "D074E9B2-4F1D-46D6-B594-192A562AB38A", "598B4999-4C31-427D-9BBC-C84AD954E55A"));
        }

        /// <summary>
        /// type "testplan" means the call comes from the case side: the case is reloaded and
        /// another control of this app is re-rendered. Any other value re-renders the plan's case
        /// list, as CaseLink does.
        /// </summary>
        public ContentResult CaseUnlink(int planId, int caseId, string type="")
        {
            GeminiContext.Tests.TestPlanTestCaseMappingDelete(planId, caseId);

            string markup=string.Empty;
            if (type == "testplan")
            {
                UserContext.Issue = IssueManager.Get(caseId, false);
                markup = AppManager.Instance.ItemContentWidgetsOnShow(this, UserContext, GeminiContext, Cache, UserContext.Issue, "D074E9B2-4F1D-46D6-B594-192A562AB38A", "15627A0F-5AD2-4D35-BF24-60D678F59354");
            }
            else
            {
                UserContext.Issue = IssueManager.Get(planId, false);
                markup = AppManager.Instance.ItemContentWidgetsOnShow(this, UserContext, GeminiContext, Cache, UserContext.Issue, "D074E9B2-4F1D-46D6-B594-192A562AB38A", "598B4999-4C31-427D-9BBC-C84AD954E55A");
            }
            return JsonSuccess(markup);
        }

        /// <summary>
        /// Turns oldRun into a new run record and copies each step's result, data and attachments
        /// from the stored old run. If oldRun is null, it returns an empty TestRunDto whose Entity
        /// is not set.
        /// </summary>
        public TestRunDto CloneTestRun(int runId, TestRun oldRun)
        {
            TestRunDto run = new TestRunDto();

            if (oldRun != null)
            { 
                // set id and other properties
                oldRun.Id = 0;
                // Id 0 makes TestRunCreate insert a new run instead of updating the old one.
                // oldRun is changed in place, so the caller's object now describes the new run.
                oldRun.Created = DateTime.UtcNow;
                oldRun.Revised = oldRun.Created;

                // create new run and update testrunid in cloned steps
                run = TestingManager.TestRunCreate(oldRun);

                // remove testrun from the cache
                TestingManager.DeleteRunFromCache(runId);

                // get steps and attachments from old run
                TestRunDto oldrun = TestingManager.RunGet(runId);
                if (oldrun != null)
                {
                    foreach (var step in run.Entity.Steps)
                    {
                        // Steps are matched by case step id (StepId), because the new run has its
                        // own run-step records.
                        TestRunStep oldstep = oldrun.Entity.Steps.Find(s => s.StepId == step.StepId);
                        if (oldstep != null)
                        {
                            List<TestAttachment> attachments = TestingManager.GetRunStepAttachments(oldrun.Entity.Id, oldstep.StepId, true);
                            if (attachments != null)
                            {
                                if (attachments.Count > 0)
                                {
                                    List<TestAttachment> clonedAttachments = new List<TestAttachment>();
                                    foreach (TestAttachment attachment in attachments)
                                    {
                                        // Each attachment is pointed at the new run with Id 0, so
                                        // creating it inserts a copy. The old rows are not
                                        // changed.
                                        attachment.TestRunId = run.Entity.Id;
                                        attachment.Id = 0;
                                        clonedAttachments.Add(TestingManager.RunStepAttachmentCreate(attachment));
                                    }
                                    step.Attachments = clonedAttachments;
                                }
                            }

                            // The clone starts with the old outcomes. Run and BuildRunnerInfo then
                            // use _failedRuns to replay the failed steps as well as the pending
                            // ones.
                            step.ActualResult = oldstep.ActualResult;
                            step.Data = oldstep.Data;
                            step.HasPassed = oldstep.HasPassed;
                            TestingManager.RunStepUpdate(step);
                        }
                    }
                }
            }
            return run;
        }

        /// <summary>
        /// Counts the plan's runs and writes them as a pending/passed/failed table into the plan's
        /// "Run Status" custom field. Returns false when the plan can't be loaded or has no such
        /// field.
        /// </summary>
        public bool UpdateRunStatus(int planId)
        {
            List<TestRunDto> runs = TestingManager.PlanRunGetAll(planId);

            IssueDto issue = IssueManager.Get(planId, false);

            if (issue == null) // testable issue could be deleted after in need to update meta field
            {
                return false;
            }

            // get pending testruns
            int pendingCountRun = runs.Count(r => r.Entity.Steps.Find(s => !s.HasPassed.HasValue) != null && !r.Entity.HasPassed.HasValue);
            // get failed testruns
            int failedCountRun = runs.Count(r => r.Entity.Steps.Find(s => s.HasPassed.HasValue && !s.HasPassed.Value) != null);
            // get passed testruns
            List<TestRunDto> passedRuns = runs.FindAll(r => r.Entity.Steps.All(s => s.HasPassed.HasValue && s.HasPassed.Value));

            // The counts can overlap. A run counts as pending when some step has no result and the
            // run's own flag is unset. It counts as failed when any step failed, and as passed
            // when every step passed. Example: steps [true, false, null] with the flag null count
            // as both pending and failed. A run with no steps counts as passed. The last run in
            // list order decides which cell is highlighted.
            TestRunDto lastrun = runs.Count > 0 ? runs.Last() : null;
            
            string pendColor = string.Empty;
            string passedColor = string.Empty;
            string failedColor = string.Empty;

            // Highlight style put on exactly one cell, or on none when the plan has no runs.
            string styleColor = "color:Yellow !important;text-decoration:underline;";

            if (lastrun != null)
            {
                // Passed needs both the run flag true and every step passed. Otherwise any pending
                // step gives pending, and everything else gives failed. Example: all steps passed
                // but the flag unset gives the failed highlight.
                if (lastrun.Entity.HasPassed.HasValue && lastrun.Entity.HasPassed.Value && lastrun.Entity.Steps.All(s => s.HasPassed.HasValue && s.HasPassed.Value))
                {
                    passedColor = styleColor;
                }
                else if (lastrun.Entity.Steps.Any(s => !s.HasPassed.HasValue))
                {
                    pendColor = styleColor;
                }
                else
                {
                    failedColor = styleColor;
                }
            }

            string stattable = BuildRunStatusTable();
            // Placeholders {0}/{3}/{6} are the cell titles, {1}/{4}/{7} the highlight style and
            // {2}/{5}/{8} the counts, in the order pending, passed, failed. Example: 2 pending, 1
            // passed and 0 failed with the last run pending shows "2" on the gray cell,
            // underlined.
            string metafield = string.Format(stattable, GetResource(ResourceKeys.Pending).ToString(),pendColor, pendingCountRun.ToString(),
                                                       GetResource(ResourceKeys.Passed).ToString(),passedColor, passedRuns.Count.ToString(),
                                                       GetResource(ResourceKeys.Failed).ToString(),failedColor, failedCountRun.ToString());
            // ----------------------------------------------
            // Update meta field with test case data
            // ----------------------------------------------

            CustomFieldDataDto field = issue.CustomFields.Find(c => c.Name == "Run Status");

            // The field is found by its exact name "Run Status". Without it nothing is saved.
            if (field == null)
            {
                return false;
            }

            field.Entity.Data = metafield;
            // Saves only the field's entity, holding the new table markup.
            CustomFieldManager.Update(field.Entity);

            return true;
        }

        /// <summary>
        /// Builds the same status table for one case from all run steps of that case. Unlike the
        /// plan version, each run is counted once and lands in exactly one bucket.
        /// </summary>
        public bool UpdateRunCaseStatus(int caseId)
        {
            IssueDto issue = IssueManager.Get(caseId, false);

            if (issue == null) // the case could be deleted while its runs go on
            {
                return false;
            }

            List<TestRunStep> steps= TestingManager.CaseRunGetAll(caseId);

            int pendingCountRun = 0;
            int failedCountRun = 0;
            int passedCountRun = 0;

            // Holds the run ids already counted, so each run is judged once from all of its steps.
            // Example: run 10 [true, true], run 11 [true, null] and run 12 [false, true] give
            // passed 1, pending 1 and failed 1.
            List<int> filter = new List<int>();

            foreach (var step in steps)
            {
                if (!filter.Contains(step.TestRunId))
                {
                    List<TestRunStep> currentSteps= steps.FindAll(s=>s.TestRunId==step.TestRunId);
                    if (currentSteps != null && currentSteps.Count > 0)
                    {
                        if (currentSteps.All(s => s.HasPassed.HasValue && s.HasPassed.Value))
                        {
                            passedCountRun++;
                        }
                        else if (currentSteps.Any(s => !s.HasPassed.HasValue))
                        {
                            pendingCountRun++;
                        }
                        else
                        {
                            failedCountRun++;
                        }
                    }
                    filter.Add(step.TestRunId);
                }
            }

            string pendingColor = string.Empty;
            string failedColor = string.Empty;
            string passedColor = string.Empty;

            // The highlighted run is the run of the last returned step. It is judged on all of its
            // Entity.Steps, including the steps of other cases, and on its own flag, as in the
            // plan version.
            TestRunDto run = steps.Count > 0 ? TestingManager.RunGet(steps.Last().TestRunId) : null;

            if (run != null)
            {
                string styleColor = "color:Yellow !important;text-decoration:underline;";

                if (run.Entity.HasPassed.HasValue && run.Entity.HasPassed.Value && run.Entity.Steps.All(s => s.HasPassed.HasValue && s.HasPassed.Value))
                {
                    passedColor = styleColor;
                }
                else if (run.Entity.Steps.Any(s => !s.HasPassed.HasValue))
                {
                    pendingColor = styleColor;
                }
                else
                {
                    failedColor = styleColor;
                }
            }

            // Same nine-placeholder table as UpdateRunStatus, in the order pending, passed,
            // failed.
            string stattable = BuildRunStatusTable();
            string metafield = string.Format(stattable, GetResource(ResourceKeys.Pending).ToString(), pendingColor, pendingCountRun.ToString(),
                                                           GetResource(ResourceKeys.Passed).ToString(), passedColor, passedCountRun.ToString(),
                                                           GetResource(ResourceKeys.Failed).ToString(), failedColor, failedCountRun.ToString());

            // ----------------------------------------------
            // Update meta field with test case data
            // ----------------------------------------------

            CustomFieldDataDto field = issue.CustomFields.Find(c => c.Name == "Run Status");

            if (field == null)
            {
                return false;
            }

            field.Entity.Data = metafield;
            CustomFieldManager.Update(field.Entity);

            return true;
        }

        /// <summary>
        /// Returns a composite format string with nine placeholders, three for each cell. Callers
        /// fill it with string.Format, so any literal brace added to the markup would have to be
        /// doubled.
        /// </summary>
        public string BuildRunStatusTable()
        {
            string stattable = @"<table cellspacing='0' cellpadding='0' style='height:20px;font-size:14px;border-style: none; border-width: 0pt; padding: 2px 0 0 0;text-align:center;'>
                            <tbody>
                                <tr style='border-style: none; border-width: 0pt;'>
                                    <td title='{0}' style='padding:0px;border-bottom:0px;border-left:0px;font-size:14px; background-color: DarkGray !important; {1} color: White; width: 33px; height: 10px;'>{2}</td>
                                    <td title='{3}' style='padding:0px;border-bottom:0px;border-left:0px;font-size:14px; background-color: DarkGreen !important; {4} color: White; width: 33px; height: 10px;'>{5}</td>
                                    <td title='{6}' style='padding:0px;border-bottom:0px;border-left:0px;font-size:14px; background-color: DarkRed !important; {7} color: White; width: 33px; height: 10px;'>{8}</td>
                                </tr>
                            <tbody>
                        </table>";
            return stattable;
        }

        /// <summary>
        /// Opens a transaction, then loads an existing run or creates a new one, picks which case
        /// to show and renders the run player. The result calls come back here with pendingRun set
        /// to the same run.
        /// </summary>
        public ActionResult Run(int planId, string newname, int? pendingRun, int? caseId, int stepId = 0, bool cloneRun = false)
        {
            BeginTransaction();

            TestPlan plan = TestingManager.PlanGet(planId, false);

            TestRunDto run;

            // A null or zero pendingRun starts a new run.
            if (pendingRun.GetValueOrDefault() > 0)
            {
                run = TestingManager.RunGet(pendingRun.Value);

                // Clones only when asked to and when the run's flag is explicitly false. The
                // clone's id goes into _failedRuns so that later calls replay failed steps as well
                // as pending ones.
                if (cloneRun && run.Entity.HasPassed.HasValue && !run.Entity.HasPassed.Value)
                {
                    run = CloneTestRun(run.Entity.Id, run.Entity);
                    _failedRuns[run.Entity.Id] = true;
                }
            }
            else
            {
                // The new run takes its name from newname and its project from the plan's item.
                // The plan and case statuses are refreshed at once so the counts include the new
                // pending run.
                TestRun newrun = new TestRun { Summary = newname, TestPlanId = planId, ProjectId = plan.Item.Project.Id, CreatedBy = UserContext.User.Entity.Id };
                run = TestingManager.TestRunCreate(newrun);

                UpdateRunStatus(planId);
                foreach (var runCase in run.TestCases)
                {
                    UpdateRunCaseStatus(runCase.Id);
                }
            }

            int runId = run.Entity.Id;
            bool isFailedRun = _failedRuns.ContainsKey(runId);
            List<TestCase> cases = run.TestCases;

            // An explicit caseId wins; Single throws if that case is not in the run. Otherwise the
            // case of the first pending step, in TestCaseOrder, is used; for a cloned failed run,
            // failed steps count as well. Example: steps of case 4 all passed and case 9 with a
            // pending step give 9. Zero means nothing matched.
            int testCase = caseId.GetValueOrDefault() > 0 
                            ? cases.Single(c => c.Id == caseId.Value).Id
                            : isFailedRun 
                                ? run.Entity.Steps.Where(s => !s.HasPassed.HasValue || s.HasPassed.Value == false).OrderBy("TestCaseOrder asc").Select(s => s.TestCaseId).FirstOrDefault()
                                : run.Entity.Steps.Where(s => !s.HasPassed.HasValue).OrderBy("TestCaseOrder asc").Select(s => s.TestCaseId).FirstOrDefault();
                
            if (testCase == 0)
            {
                // Falls back to the run's first case when no step is left to play.
                testCase = run.TestCases.First().Id;
            }

            if (cases.Count > 0)
            {
                cases.ForEach(c =>
                {
                    // Adds the issue key to each case title for the player's case list, e.g.
                    // "Login (PRJ-12)".
                    c.Item.Entity.Title = c.Item.Entity.Title + " (" + c.Item.IssueKey + ')';
                });
            }

            BaseTestInfo info = new BaseTestInfo { PlanId = planId, RunId = runId, CaseId = testCase };

            // Picks the project and issue type for items raised from the player. It prefers the
            // first non-test type in the plan's own template, keyed by the plan's project.
            // Otherwise it uses the first active project on another template with a non-test type
            // of that template. If neither exists, the pair keeps its default values.
            List<IssueTypeDto> types = base.MetaManager.TypeGetAll();
            IEnumerable<IssueTypeDto> typedto = types.Where(s => s.Entity.Tag != "PLAN" && s.Entity.Tag != "CASE" &&  s.Entity.TemplateId == plan.Item.Project.TemplateId);
            Pair<int, int> currentProjectIssueType = new Pair<int, int>();

            if (typedto != null && typedto.Count() > 0)
            {
                currentProjectIssueType = new Pair<int, int> { Key = plan.Item.Project.Id, Value = typedto.First().Entity.Id };
            }
            else
            {
                List<IssueTypeDto> typedtoNotSame = types.FindAll(s => s.Entity.Tag != "PLAN" && s.Entity.Tag != "CASE" && s.Entity.TemplateId != plan.Item.Project.TemplateId);
                ProjectDto project = ProjectManager.GetActive().Find(p => p.Entity.TemplateId != plan.Item.Project.TemplateId);

                if (typedtoNotSame.Count > 0 && project != null)
                {
                    var type = typedtoNotSame.Find(p => p.Entity.TemplateId == project.Entity.TemplateId);

                    if (type != null)
                    {
                        currentProjectIssueType = new Pair<int, int> { Key = project.Entity.Id, Value = type.Entity.Id };
                    }
                }
            }

            //-------------------------
            // Build run instance info
            //-------------------------
            List<TestRunnerInfo> runnerinfo = BuildRunnerInfo(run, testCase, stepId);
            //-------------------------

            TestRunModel model = new TestRunModel { RunnerInfo= new TestRunInfo {Cases=cases, RunInfo=runnerinfo, Info=info}, Info=info, RunPlaying=true, ValidToRun=true, NonTestProject= currentProjectIssueType};

            // The player is rendered on the server and returned inside JSON as { markup }, the
            // same shape CaseFind returns.
            string markup = RenderPartialViewToString(AppManager.Instance.GetAppUrl("D074E9B2-4F1D-46D6-B594-192A562AB38A", "views/runplayer.cshtml"), model);

            return JsonSuccess(new { markup = markup });
        }

        /// <summary>
        /// Builds one entry per run step of the chosen case. State is 0 for pending, 1 for passed
        /// and 2 for failed. Steps stay active up to and including the first pending one. The
        /// current step is normally the last active step; for a cloned failed run it is the step
        /// after stepId.
        /// </summary>
        private List<TestRunnerInfo> BuildRunnerInfo(TestRunDto runDto, int caseId, int stepId)
        {
            List<TestRunnerInfo> status = new List<TestRunnerInfo>();

            List<TestRunStep> steps = runDto.Entity.Steps.FindAll(x => x.TestCaseId == caseId);

            bool seen = true;
            int currentIndex = 0;
            int index = 0;

            bool isEqualStep = false;
            bool isFailedRun = _failedRuns.ContainsKey(runDto.Entity.Id);

            foreach (var step in steps)
            {
                // Description, expected and actual texts are encoded for the view through
                // EncodingHelper.
                TestRunnerInfo info = new TestRunnerInfo { StepId = step.StepId, Active = seen, State = step.HasPassed.HasValue ? (step.HasPassed.Value ? 1 : 2) : 0,
                                                                ExpectedResults = EncodingHelper.EncodeString(step.ExpectedResult), 
                                                                Description = EncodingHelper.EncodeString(step.Description), CurrentStep = false, 
                                                                ActualResult = EncodingHelper.EncodeString(step.ActualResult) };
                // Reset is offered only on active steps that already have a result.
                info.AllowReset = seen && info.State != 0;

                // The title is the step text plus its state label, e.g. "Open page (Passed)", or
                // "(Inactive)" after the first pending step.
                info.Title = EncodingHelper.EncodeString(BuildTitle(step.Description, seen, info.State));

                info.Attachments = GeminiContext.Tests.GetTestRunStepAttachments(step.TestRunId, step.StepId, false);

                // Example for an ordinary run with A passed, B failed, C pending and D pending:
                // currentIndex follows 0, 1, 2 and stops at C, because seen turns false after C.
                if (seen)
                {
                    // Checks isEqualStep before matching stepId, so the step after the matched one
                    // becomes current. Example: A passed, B failed, C pending with stepId = B
                    // gives current C. If stepId is not reached while steps are active, or it is
                    // the last active step, currentIndex stays 0.
                    if (isFailedRun)
                    {
                        if (isEqualStep)
                        {
                            currentIndex = index;
                            isEqualStep = false;
                        }
                        if (step.StepId == stepId && !isEqualStep)
                        {
                            isEqualStep = true;
                        }
                    }
                    else
                    {
                        currentIndex = index;
                    }
                }

                // The first pending step is still added as active; only the steps after it become
                // inactive.
                if (info.State == 0) //pending
                {
                    seen = false;
                }

                status.Add(info);
                index++;
            }
            
            // Needs at least one step for the case: with none, status[0] throws
            // ArgumentOutOfRangeException.
            status[currentIndex].CurrentStep = true;

            return status;
        }
        /// <summary>
        /// Inactive steps get the Inactive label whatever their state. Active ones get Passed for
        /// 1, Failed for 2 and Pending for anything else.
        /// </summary>
        private string BuildTitle(string text, bool active, int state)
        {
            string message = GetResource(ResourceKeys.Inactive);
            if (active)
            {
                switch (state)
                {
                    case 1:
                        message = GetResource(ResourceKeys.Passed);
                        break;

                    case 2:
                        message = GetResource(ResourceKeys.Failed);
                        break;

                    default:
                        message = GetResource(ResourceKeys.Pending);
                        break;
                }
            }
            return String.Format("{0} ({1})", text, message);
        }

        /// <summary>
        /// Marks one step passed, then either closes the run and returns "refresh", or picks the
        /// next case and calls Run again to show the player.
        /// </summary>
        public ActionResult RunPass(int planId, int runId, int stepId, string actual)
        {
            TestRunStep step = TestingManager.RunStepGet(runId, stepId);

            step.HasPassed = true;
            step.TestDate = DateTime.UtcNow;
            step.ActualResult = actual;

            TestingManager.RunStepUpdate(step);

            int currentCase = step.TestCaseId;

            TestRunDto run = TestingManager.RunGet(runId);
            List<TestRunStep> steps = run.Entity.Steps;

            // The last case of the run. It is used only to tell when a cloned failed run has
            // reached its final step.
            TestCase currentTestCase = run.TestCases.Last();
            bool isFailedRun = _failedRuns.ContainsKey(runId);

            // Every step passed, so the run is marked passed and the plan and case status fields
            // are refreshed.
            if (steps.All(s => s.HasPassed.HasValue && s.HasPassed.Value))
            {
                run.Entity.HasPassed=true;
                TestingManager.RunUpdate(run.Entity);

                UpdateRunStatus(planId);
                UpdateRunCaseStatus(step.TestCaseId);

                return JsonSuccess("refresh");
            }
            else if ((steps.All(s => s.HasPassed.HasValue) && !isFailedRun) || (isFailedRun && currentTestCase.Steps.ToList().Last().Id == stepId))
            {
                // Reached when every step now has a result but not all passed. For a cloned failed
                // run it is reached instead once the passed step is the last step of the last
                // case, whatever is left pending.
                run.Entity.HasPassed = false;
                TestingManager.RunUpdate(run.Entity);

                UpdateRunStatus(planId);
                UpdateRunCaseStatus(step.TestCaseId);

                return JsonSuccess("refresh");
            }

            // The case of the step just passed. Single throws if the run does not list it.
            TestCase currentcase = run.TestCases.Single(c => c.Id == currentCase);

            // After the last step of its case, the next case with a pending step is searched from
            // the following case to the end, then from the start. Example: cases [A, B, C], B
            // finished, C with no pending step and A with one gives A. If no case has a pending
            // step, currentCase is 0 and Run picks the case itself.
            if (step.StepId == currentcase.Steps.ToList().Last().Id)
            {
                UpdateRunCaseStatus(currentcase.Id);

                currentCase = 0;
                int currentIndex = run.TestCases.IndexOf(currentcase);
                int nextIndex = 0;

                if (run.TestCases.Last().Id == currentcase.Id)
                {
                    nextIndex = 0;
                }
                else
                {
                    nextIndex = currentIndex + 1;
                }
                // find first pending step test
                for (; nextIndex < run.TestCases.Count; nextIndex++)
                {
                    TestCase nextcase = run.TestCases[nextIndex];

                    if (nextcase.Steps.Any(s => !s.HasPassed.HasValue))
                    {
                        currentCase = nextcase.Id;
                        break;
                    }                    
                }

                // if not found any pending test run try to find from start
                if (currentCase == 0)
                {
                    for (nextIndex = 0; nextIndex < run.TestCases.Count; nextIndex++)
                    {
                        TestCase nextcase = run.TestCases[nextIndex];

                        if (nextcase.Steps.Any(s => !s.HasPassed.HasValue))
                        {
                            currentCase = nextcase.Id;
                            break;
                        }
                    }
                }
            }

            // Run is called with pendingRun = runId and cloneRun left false, so the same run is
            // shown again without another clone. stepId is passed on for the failed-run
            // current-step logic in BuildRunnerInfo.
            UserContext.Issue = IssueManager.Get(planId, false);

            return Run(planId, null, runId, currentCase, stepId);
        }

        /// <summary>
        /// Marks one step failed. The run closes as failed once every step has a result, or once a
        /// cloned failed run reaches its last step. There is no passed branch here.
        /// </summary>
        public ActionResult RunFail(int planId, int runId, int stepId, string actual)
        {
            TestRunStep step = TestingManager.RunStepGet(runId, stepId);

            step.HasPassed = false;
            step.TestDate = DateTime.UtcNow;
            step.ActualResult = actual;

            TestingManager.RunStepUpdate(step);

            int currentCase = step.TestCaseId;

            TestRunDto run = TestingManager.RunGet(runId);
            List<TestRunStep> steps = run.Entity.Steps;

            TestCase currentTestCase = run.TestCases.Last();
            bool isFailedRun = _failedRuns.ContainsKey(runId);
            if ((steps.All(s => s.HasPassed.HasValue) && !isFailedRun) || (isFailedRun && currentTestCase.Steps.ToList().Last().Id == stepId))
            {
                run.Entity.HasPassed = false;
                TestingManager.RunUpdate(run.Entity);

                UpdateRunStatus(planId);
                UpdateRunCaseStatus(step.TestCaseId);

                return JsonSuccess("refresh");
            }

            // Single throws if the step's case is not among the run's cases.
            TestCase currentcase = run.TestCases.Single(c => c.Id == currentCase);

            // Unlike RunPass, the next case is found from the flat step list: the first step after
            // this one with no result, then wrapping to the start. Example: steps [A1 failed, A2
            // just failed, B1 pending] give case B.
            if (step.StepId == currentcase.Steps.ToList().Last().Id)
            {
                UpdateRunCaseStatus(currentcase.Id);

                currentCase = 0;
                int currentIndex = steps.IndexOf(step);

                for (int i = currentIndex + 1; i < steps.Count; i++)
                {
                    if (steps[i].HasPassed == null)
                    {
                        currentCase = steps[i].TestCaseId;
                        break;
                    }
                }

                if (currentCase == 0)
                {
                    for (int i = 0; i < currentIndex; i++)
                    {
                        if (steps[i].HasPassed == null)
                        {
                            currentCase = steps[i].TestCaseId;
                            break;
                        }
                    }
                }
            }

            UserContext.Issue = IssueManager.Get(planId, false);

            return Run(planId, null, runId, currentCase, stepId);
        }

        /// <summary>
        /// Deletes the run inside a transaction, refreshes the plan's status field, then refreshes
        /// the status of each case that RunGet returns for that run id.
        /// </summary>
        public ContentResult RunCancel(int planId, int runId)
        {
            BeginTransaction();
            TestingManager.RunDelete(planId, runId);

            UpdateRunStatus(planId);

            TestRunDto run = TestingManager.RunGet(runId);

            foreach (var testCase in run.TestCases)
            {
                UpdateRunCaseStatus(testCase.Id);
            }
            return JsonSuccess();
        }

        /// <summary>
        /// Returns the re-rendered markup of another control of this app for the issue currently on
        /// UserContext.
        /// </summary>
        public ContentResult RunFailSave(int planId, int runId, int stepId)
        {
            return JsonSuccess(AppManager.Instance.ItemContentWidgetsOnShow(this, UserContext, GeminiContext, Cache, UserContext.Issue, "D074E9B2-4F1D-46D6-B594-192A562AB38A", "EFEE5D50-7DF6-49C3-9D69-E7EFC1AFEF72"));
        }
        /// <summary>
        /// Marks the whole run failed, saves the given description on it and refreshes only the
        /// plan's status field.
        /// </summary>
        public ContentResult RunFailRun(int planId, int runId, int caseId, int stepId, string description)
        {
            TestingManager = new TestingManager(Cache, UserContext, GeminiContext);
            TestRunDto runDto = TestingManager.RunGet(runId);
            runDto.Entity.HasPassed = false;
            runDto.Entity.Description = description;

            TestingManager.RunUpdate(runDto.Entity);

            UpdateRunStatus(planId);

            return JsonSuccess("refresh");
        }
        /// <summary>
        /// Clears the chosen step and every later step of the same case, then shows the player
        /// again on that case and step.
        /// </summary>
        public ActionResult RunReset(int runId, int caseId, int stepId, int planId)
        {
            BeginTransaction();

            // reset current and next step for the same case
            List<TestRunStep> runSteps = TestingManager.RunStepGetAll(runId);
            var resetStep = runSteps.Single(s => s.StepId == stepId);
            // Example: StepOrder 1 to 4 with a reset at 2 clears 2, 3 and 4. Steps of other cases
            // in the run are not touched. Single above throws if stepId is not in the run.
            var steps = runSteps.Where(s => s.TestCaseId == caseId && s.StepOrder >= resetStep.StepOrder); // only current and next steps

            foreach (TestRunStep step in steps)
            {
                step.HasPassed = null;
                step.TestDate = null;
                step.ActualResult = string.Empty;

                // The attachments of each cleared step are deleted along with its result.
                foreach (TestAttachment file in step.Attachments)
                {
                    TestingManager.DeleteAttachment(file);
                }

                TestingManager.RunStepUpdate(step);
            }
            // An empty name and pendingRun = runId reopen the same run instead of creating one.
            return Run(planId, "", runId, caseId, stepId);
        }

        /// <summary>
        /// Takes one upload in either of two forms. It is a multipart file when the qqfile request
        /// value is empty and files are present; otherwise the raw request body is the file, named
        /// by qqfile. runId and stepId are read from the request values.
        /// </summary>
        [HttpPost]
        public ActionResult RunUploadFile(string qqfile)
        {
            TestAttachment attach = new TestAttachment();

            // The case is loaded for the project id stored on the attachment.
            TestRunStep runStep = TestingManager.RunStepGet(Request["runId"].ToInt(), Request["stepId"].ToInt());
            TestCase testCase = TestingManager.CaseGet(runStep.TestCaseId,true);

            attach.StepId = runStep.StepId;
            attach.TestRunId = runStep.TestRunId;
            attach.ProjectId = testCase.Item.Project.Id;
            attach.CreatedBy = UserContext.User.Entity.Id;

            if (string.IsNullOrEmpty(Request["qqfile"]) && Request.Files != null && Request.Files.Count > 0)
            {
                qqfile = Request.Files[0].FileName;

                attach.FileName = qqfile;
                // The whole file is read into one buffer sized from the stream length, cast to
                // int.
                attach.ContentLength = (int)Request.Files[0].InputStream.Length;
                attach.ContentType = Request.Files[0].ContentType;

                byte[] buffer = new byte[attach.ContentLength];
                Request.Files[0].InputStream.Read(buffer, 0, attach.ContentLength);

                attach.FileData = buffer;
            }
            else
            {
                attach.ContentLength = (int)Request.InputStream.Length;
                // In the raw-body form, the content type is guessed from the file-name extension.
                attach.ContentType = ContentHelper.GetFileContentType(FileHelper.GetFileExtension(qqfile));
                attach.FileName = qqfile;

                byte[] buffer = new byte[attach.ContentLength];
                Request.InputStream.Read(buffer, 0, attach.ContentLength);

                attach.FileData = buffer;
            }

            // With no name from either source, an error is returned before the transaction starts
            // or anything is saved.
            if (string.IsNullOrEmpty(qqfile))
            {
                return JsonError();
            }

            BeginTransaction();           
                         
            TestingManager.RunStepAttachmentCreate(attach);            

            // Reads back every attachment of this run step, so the returned list includes the new
            // file. The ViewData flag lets the partial view show delete links.
            List<TestAttachment> attachments = GeminiContext.Tests.GetTestRunStepAttachments((int)attach.TestRunId, (int)attach.StepId, false);
            ViewData = new ViewDataDictionary();           
            ViewData.Add("deleteattachments", true);

            string s = RenderPartialViewToString("~/views/testing/_Attachments.cshtml", attachments);

            // The JSON is sent as text/html. Escaping <, > and & as JSON unicode escapes keeps the
            // embedded markup from being read as HTML, and a JSON parser decodes them back.
            string result = new { success = true, attachments = s }.ToJson().Replace("<", "\\u003c").Replace(">","\\u003e").Replace("&","\\u0026");

            return Content(result, "text/html");       
        }

                
        /// <summary>
        /// Loads the attachment with its data and sends the bytes with the stored content type and
        /// file name.
        /// </summary>
        public ActionResult DownloadFile(int fileId)
        {
            TestAttachment file = GeminiContext.Tests.GetTestAttachment(fileId,true);

            return File(file.FileData, file.ContentType, file.FileName);
        }
        

        /// <summary>
        /// Deletes by id and answers with plain "OK".
        /// </summary>
        public ActionResult DeleteFile(int fileId)
        {
            GeminiContext.Tests.DeleteTestAttachment(fileId);

            return Content("OK");
        }

        
        #endregion webmethods

        #region meta
        /// <summary>
        /// If the screen already has a custom field with existingCustomFieldId, its Id is swapped
        /// in place, keeping its position and label. Otherwise a new field is added at the end with
        /// the custom field's screen label and project group 1.
        /// </summary>
        public void AddCustomFieldToScreen(List<ScreenField> screen, int existingCustomFieldId, int newCustomFieldId)
        {
            ScreenField fld = screen.Find(s => s.Type == ScreenField.FieldType.CustomField && s.Id == existingCustomFieldId.ToString());

            if (fld != null)
            {
                fld.Id = newCustomFieldId.ToString();
                return;
            }


            var dtocustomfieldObjectNew = CustomFieldManager.Get(newCustomFieldId);
            ScreenField sc = new ScreenField { Id = newCustomFieldId.ToString(), Label = dtocustomfieldObjectNew.Entity.ScreenLabel , Type = ScreenField.FieldType.CustomField };
            sc.ProjectGroups.Add(1);
            // The new sequence is one past the last list entry's sequence, not the largest one.
            // Example: last entry 7 gives 8. On an empty screen the default sequence is left.
            if (screen.Count > 0)
            {
                sc.Sequence = screen[screen.Count - 1].Sequence + 1;
            }
            screen.Add(sc);

        }

        /// <summary>
        /// For one template, finds or creates up to four custom fields, then creates a PLAN and a
        /// CASE issue type. Their screens are the defaults, or copies of another template's types
        /// with the field ids swapped.
        /// </summary>
        public ActionResult CreateSentry(int Template, int CopyScreen, bool?PreconditionsCreate, bool? ExpectedResultsCreate, bool? TestTypeCreate, bool? RunStatusCreate)
        {

            // The bound parameters are overwritten with the raw request values, so the posted form
            // values decide.
            PreconditionsCreate= Request["PreconditionsCreate"].ToBool();
            ExpectedResultsCreate= Request["ExpectedResultsCreate"].ToBool();
            TestTypeCreate= Request["TestTypeCreate"].ToBool();
            RunStatusCreate= Request["RunStatusCreate"].ToBool();

            // Field ids looked for in copied screens when the source template has no field of that
            // name. They are only read in the copy branch.
            int precID = 42;
            int erID = 43;
            int ttID = 41;
            int rsID = 60;

            // An id of 0 means the field neither exists nor was created; the screen edits below
            // skip zero ids.
            int preconditionID = 0;

            // Existing fields are matched by name, ignoring case, within the target template. A
            // matching field is reused, and a missing one is created only when its flag is true.
            List<CustomFieldDto> fields = CustomFieldManager.GetAll().FindAll(t => t.Entity.TemplateId == Template);
            CustomFieldDto fieldPre = fields.Find(t => string.Compare(t.Entity.Name, "Preconditions", StringComparison.InvariantCultureIgnoreCase) == 0);

            if (fieldPre == null)
            {
                if (PreconditionsCreate??false)
                {
                    CustomField cfP = new CustomField { Name = "Preconditions", ScreenLabel = "Pre-Conditions", ScreenTooltip = "Pre-Conditions", MaxLen = 250, Type = "R" };
                    cfP.TemplateId = Template;
                    preconditionID = CustomFieldManager.Create(cfP).Entity.Id;
                }
            }
            else
            {
                preconditionID = fieldPre.Entity.Id;
            }

            int expectedResultsID = 0;

            var fieldEX = fields.Find(t => string.Compare(t.Entity.Name, "Expected Results", StringComparison.InvariantCultureIgnoreCase) == 0);
            if (fieldEX == null)
            {
                if (ExpectedResultsCreate??false)
                {
                    CustomField cf = new CustomField { Name = "Expected Results", ScreenLabel = "Expected Results", ScreenTooltip = "Expected Results", MaxLen = 250, Type = "R" };
                    cf.TemplateId = Template;
                    expectedResultsID = CustomFieldManager.Create(cf).Entity.Id;
                }
            }
            else
            {
                expectedResultsID = fieldEX.Entity.Id;
            }

            int testTypeID = 0;

            var fieldTT = fields.Find(t => string.Compare(t.Entity.Name, "Test Type", StringComparison.InvariantCultureIgnoreCase) == 0);
            if (fieldTT == null)
            {
                if(TestTypeCreate??false)
                {
                    // The test-type field is a lookup list shown among the attributes, unlike the
                    // two text fields above.
                    CustomField cfTT = new CustomField
                    {
                        Name = "Test Type",
                        ScreenLabel = "Test Type",
                        ScreenTooltip = "Test Type",
                        Type = "C",
                        LookupName = "gemini_testing_types",
                        LookupValueField = "typeid",
                        LookupTextField = "typedesc",
                        LookupSortField = "typedesc",
                        ShowInAttributes=true
                    };

                    cfTT.TemplateId = Template;
                    testTypeID = CustomFieldManager.Create(cfTT).Entity.Id;
                }
            }
            else
            {
                testTypeID = fieldTT.Entity.Id;
            }

            int runStatusID = 0;
            var customFieldRunStatus = fields.Find(t => string.Compare(t.Entity.Name, "Run Status", StringComparison.InvariantCultureIgnoreCase) == 0);
            if (customFieldRunStatus == null)
            {
                if(RunStatusCreate??false)
                {
                    // The run-status field is shown among the attributes; UpdateRunStatus and
                    // UpdateRunCaseStatus write their table into it by this name.
                    CustomField cfR = new CustomField
                    {
                        Name = "Run Status",
                        ScreenLabel = "Run Status",
                        ScreenTooltip = "Run Status",
                        Type = "R",
                        MaxLen =0,
                        ShowInAttributes = true
                    };

                    cfR.TemplateId = Template;
                    runStatusID = CustomFieldManager.Create(cfR).Entity.Id;
                }
            }
            else
            {
                runStatusID = customFieldRunStatus.Entity.Id;
            }

            IssueType plan = new IssueType();
            IssueType testcase = new IssueType();

            // Both default screens are built from the resolved ids in either branch. They serve
            // when CopyScreen is 0 or the source template lacks the type.
            string plantemplate = SentryScreens.DefaultPlanScreen(runStatusID);
            string casetemplate = SentryScreens.GetDefaultCaseScreen(preconditionID, expectedResultsID, testTypeID, runStatusID);

            // CopyScreen 0 means the "None" entry of Configuration: default screens with a fixed
            // label, color, tag and image.
            if (CopyScreen == 0)
            {
                plan.Screen =plantemplate.FromJson<Screen>();
                testcase.Screen = casetemplate.FromJson<Screen>();

                plan.Label = "Test Plan";
                plan.Color = "#1f1c1f";
                plan.Tag = "PLAN";
                plan.Image = "assets/images/meta/type-investigation.png";

                testcase.Label = "Test Case";
                testcase.Color = "#3546b8";
                testcase.Tag = "CASE";
                testcase.Image = "assets/images/meta/type-task.png";
            }
            else
            {
                // In the copy branch, the source template's own field ids replace the fallback
                // ids, so the swaps below find the right screen entries.
                List<CustomFieldDto> templateFields = CustomFieldManager.GetTemplateCustomFields(CopyScreen);

                var customFieldPre = templateFields.Find(c=>string.Compare(c.Entity.Name, "Preconditions", StringComparison.InvariantCultureIgnoreCase) == 0);
                var customFieldExResults = templateFields.Find(c => string.Compare(c.Entity.Name, "Expected Results", StringComparison.InvariantCultureIgnoreCase) == 0);
                var customFieldTesttype = templateFields.Find(c => string.Compare(c.Entity.Name, "Test Type", StringComparison.InvariantCultureIgnoreCase) == 0);
                var customFieldRun = templateFields.Find(c => string.Compare(c.Entity.Name, "Run Status", StringComparison.InvariantCultureIgnoreCase) == 0);

                if (customFieldPre != null)
                {
                    precID = customFieldPre.Entity.Id;
                }

                if (customFieldExResults != null)
                {
                    erID = customFieldExResults.Entity.Id;
                }

                if (customFieldTesttype != null)
                {
                    ttID = customFieldTesttype.Entity.Id;
                }

                if (customFieldRun != null)
                {
                    rsID = customFieldRun.Entity.Id;
                }

                List<IssueTypeDto> issueTypes = base.MetaManager.TypeGetAll(CopyScreen);

                IssueTypeDto copyPlan = issueTypes.Find(t => string.Compare(t.Entity.Tag, "PLAN", StringComparison.InvariantCultureIgnoreCase) == 0);

                if (copyPlan == null)
                {
                    plan.Screen = plantemplate.FromJson<Screen>();
                }
                else
                {
                    // The JSON round trip gives a separate copy of the screen, so the changes
                    // below leave the source type's screen unchanged. Label and image are copied
                    // as well.
                    plan.Screen = copyPlan.Entity.Screen.ToJson().FromJson<Screen>();

                    plan.Label = copyPlan.Entity.Label;
                    plan.Image = copyPlan.Entity.Image;

                    // The plan screen gets only the run-status field, and only on its view.
                    if (runStatusID != 0)
                    {
                        AddCustomFieldToScreen(plan.Screen.View, rsID, runStatusID);
                    }
                }

                IssueTypeDto copyCase = issueTypes.Find(t => string.Compare(t.Entity.Tag, "CASE", StringComparison.InvariantCultureIgnoreCase) == 0);

                if (copyCase == null)
                {
                    testcase.Screen = casetemplate.FromJson<Screen>();
                }
                else
                {
                    testcase.Screen = copyCase.Entity.Screen.ToJson().FromJson<Screen>();

                    testcase.Label = copyCase.Entity.Label;
                    testcase.Image = copyCase.Entity.Image;

                    // The case screen gets preconditions, expected results and test type on its
                    // create, edit and view screens, and run status only on view.
                    if (preconditionID != 0)
                    {
                        AddCustomFieldToScreen(testcase.Screen.Create, precID, preconditionID);
                        AddCustomFieldToScreen(testcase.Screen.Edit, precID, preconditionID);
                        AddCustomFieldToScreen(testcase.Screen.View, precID, preconditionID);
                    }

                    if (expectedResultsID != 0)
                    {
                        AddCustomFieldToScreen(testcase.Screen.Create, erID, expectedResultsID);
                        AddCustomFieldToScreen(testcase.Screen.Edit, erID, expectedResultsID);
                        AddCustomFieldToScreen(testcase.Screen.View, erID, expectedResultsID);
                    }

                    if (testTypeID != 0)
                    {
                        AddCustomFieldToScreen(testcase.Screen.Create, ttID, testTypeID);
                        AddCustomFieldToScreen(testcase.Screen.Edit, ttID, testTypeID);
                        AddCustomFieldToScreen(testcase.Screen.View, ttID, testTypeID);
                    }

                    if (runStatusID != 0)
                    {
                        AddCustomFieldToScreen(testcase.Screen.View, rsID, runStatusID);
                    }
                }

            }

            // Template and tag are set after both branches, so copied types still end up with the
            // exact "PLAN" and "CASE" tags that Initialize matches case-sensitively.
            plan.TemplateId = Template;
            plan.Tag = "PLAN";
            MetaManager.TypeCreate(plan);

            testcase.TemplateId = Template;
            testcase.Tag = "CASE";
            MetaManager.TypeCreate(testcase);

            return JsonSuccess();
        }

        #endregion meta

        #region Properties



        /// <summary>
        /// Plain stored value, unlike ControlId.
        /// </summary>
        public string AppId
        {
            get;
            set;
        }

        /// <summary>
        /// Always returns the app's control id; values set are discarded.
        /// </summary>
        public string ControlId
        {
            get { return "ACE2F8B3-C724-444F-9B72-B8B2137DDA16"; }
            set { }
        }

        public void SetConnectionString(string connectionString)
        {
            
        }

        public bool DebugMode { get; set; }

        public WidgetLocation Location { get; set; }

        #endregion Properties

    }
}
