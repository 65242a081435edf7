/*
 * Turns Gemini issues and test-store records into test plan, test case and test run objects for
 * one user. Plans and cases are issues converted through an IssueManager, and their test relations
 * (plan cases, plan runs, case steps, linked issues) come from GeminiContext.Tests. Runs are
 * TestRun records expanded into TestRunDto with their run cases and run steps. Plans, cases and
 * runs are looked up in per-instance dictionaries before the store; updates and deletes remove the
 * matching key, and converting a run with related data adds it to the run dictionary. Creating a
 * run copies the plan's cases and their steps into run cases and run steps, numbered by the case's
 * position in the plan.
 */
using Solvalix.Gemini.Commons;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Contracts.Business;
using Solvalix.Gemini.Contracts.Caching;
using Solvalix.Gemini.Infrastructure.Managers;
using Solvalix.Foundation.Commons.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solvalix.Gemini.Testing
{
    public class TestingManager
    {
        /// <summary>
        /// The same cache, user context and Gemini context are handed to every manager built in the
        /// constructor and in ItemLinkedCaseGetAll, so all lookups run for one user.
        /// </summary>
        protected ICacheContainer Cache;
        protected UserContext UserContext;
        protected IGeminiContext GeminiContext;

        UserManager _userManager;
        MetaManager _metaManager;
        ProjectManager _projectManager;
        CustomFieldManager _customFieldsManager;
        IssueManager _issueManager;

        /// <summary>
        /// Keyed by issue id for plans and cases and by run id for runs; entries live as long as
        /// this instance and are only removed by the matching Update or Delete method, by
        /// RunUpdate, or by DeleteRunFromCache.
        /// </summary>
        protected Dictionary<int, TestPlan> _cachedTestPlans;
        protected Dictionary<int, TestCase> _cachedTestCases;
        protected Dictionary<int, TestRunDto> _cachedTestRuns;
        protected Dictionary<int, TestRunTimeLogDto> _cachedTestRunTimeLogs;

        public TestingManager(ICacheContainer cache, UserContext userContext, IGeminiContext geminiContext)
        {
            Cache = cache;
            UserContext = userContext;
            GeminiContext = geminiContext;

            _userManager = new UserManager(cache, userContext, geminiContext);
            _metaManager = new MetaManager(cache, userContext, geminiContext);
            _customFieldsManager = new CustomFieldManager(cache, userContext, geminiContext);
            _projectManager = new ProjectManager(cache, userContext, geminiContext);
            _issueManager = new IssueManager(cache, userContext, geminiContext);
            _cachedTestPlans = new Dictionary<int, TestPlan>();
            _cachedTestCases = new Dictionary<int, TestCase>();
            _cachedTestRuns = new Dictionary<int, TestRunDto>();
        }

        /// <summary>
        /// Overwrites Created and Revised on the entity passed in, shifting them into the current
        /// user's time zone; RunUpdate applies the reverse shift to Revised before storing.
        /// </summary>
        protected void ConvertDates(Foundation.Commons.Entity.BaseEntity entity)
        {
            entity.Created = entity.Created.ToLocal(UserContext.User.TimeZone);
            entity.Revised = entity.Revised.ToLocal(UserContext.User.TimeZone);
        }

        /// <summary>
        /// Returns null for a null issue. With related data it adds the plan's cases, the plan's
        /// runs from PlanRunGetAll, and IssuesTesting as the union of the cases' IssuesTesting
        /// lists with duplicates removed.
        /// </summary>
        public TestPlan ConvertPlan(Issue entity, bool addRelatedEnteties)
        {
            if (entity == null)
                return null;

            var dto = new TestPlan();
            dto.Item = _issueManager.Convert(entity);
            if (addRelatedEnteties)
            {
                // Cases are converted with getPlan left at true, so each one loads its plans
                // through CasePlansGetAll; that call converts plans without related data, which
                // stops the recursion after one level.
                dto.TestCases = ConvertCase(GeminiContext.Tests.GetPlanCases(entity.Id));
                // Runs are converted without related data, so none of them enter the run
                // dictionary; only their entities are kept on the plan.
                dto.TestRuns = PlanRunGetAll(entity.Id).Select(t => t.Entity).ToList();
                dto.IssuesTesting = dto.TestCases.SelectMany(c => c.IssuesTesting).Distinct().ToList();
            }
            return dto;
        }

        /// <summary>
        /// Produces one result per input in the same order, with null where an input issue is null;
        /// a null list throws when Count is read.
        /// </summary>
        public List<TestPlan> ConvertPlan(List<Issue> entities, bool addRelatedEnteties)
        {
            var dtos = new List<TestPlan>(entities.Count);
            entities.ForEach(e => dtos.Add(ConvertPlan(e, addRelatedEnteties)));
            return dtos;
        }

        public List<TestCase> ConvertCase(List<Issue> entities, bool getPlan = true)
        {
            var dtos = new List<TestCase>(entities.Count);
            entities.ForEach(e => dtos.Add(ConvertCase(e, getPlan)));
            return dtos;
        }

        /// <summary>
        /// Returns null for a null issue; getPlan false is what Convert and CaseGet(id, false) use
        /// to avoid loading the case's plans.
        /// </summary>
        public TestCase ConvertCase(Issue entity, bool getPlan = true)
        {
            if (entity == null)
                return null;

            var dto = new TestCase();
            dto.Item = _issueManager.Convert(entity);

            if (getPlan)
            {
                dto.TestPlans = CasePlansGetAll(entity.Id, false);
            }

            return dto;
        }

        /// <summary>
        /// Changes the entity's dates in place before wrapping it, then fills project, creator full
        /// name, run cases and run steps from the store. With related set, each run case is joined
        /// to its test case (loaded without plans) and that case's steps, and run steps take their
        /// TestCaseOrder from the run case.
        /// </summary>
        public TestRunDto Convert(TestRun entity, bool related = false)
        {
            if (entity == null)
                return null;

            ConvertDates(entity);
            var dto = new TestRunDto(entity);
            dto.Project = _projectManager.Get(entity.ProjectId).Entity;
            dto.CreatedBy = _userManager.Get(entity.CreatedBy).Fullname;
            dto.Entity.Cases = GeminiContext.Tests.GetTestRunCases(entity.Id);
            dto.Entity.Steps = GeminiContext.Tests.GetTestRunSteps(entity.Id);

            if (related)
            {
                dto.TestCases = new List<TestCase>();

                foreach (var testRunCase in dto.Entity.Cases)
                {
                    // A case whose issue can no longer be loaded is left out of TestCases, because
                    // CaseGet returns null for a missing issue.
                    var dtoTestCase = CaseGet(testRunCase.TestCaseId, false);
                    if (dtoTestCase != null)
                    {
                        dtoTestCase.Steps = CaseStepGetAll(dtoTestCase.Id);
                        dto.TestCases.Add(dtoTestCase);
                    }
                    // Example: a run case with TestCaseId 7 and Order 2 sets TestCaseOrder 2 on
                    // every run step whose TestCaseId is 7; the step order comes from the run case
                    // even when the case itself was left out.
                    var steps = dto.Entity.Steps.FindAll(c => c.TestCaseId == testRunCase.TestCaseId);
                    if (steps.Count > 0)
                        steps.ForEach(s => s.TestCaseOrder = testRunCase.Order);

                }
                // Only runs converted with related data are stored, and an existing entry is kept,
                // so the first dto stored for a run id stays until it is removed.
                if (!_cachedTestRuns.ContainsKey(entity.Id))
                {
                    _cachedTestRuns.Add(entity.Id, dto);
                }
            }

            return dto;
        }

        /// <summary>
        /// Converts without related data, so these dtos carry no TestCases and are not added to the
        /// run dictionary.
        /// </summary>
        public List<TestRunDto> Convert(List<TestRun> entities)
        {
            var dtos = new List<TestRunDto>(entities.Count);
            entities.ForEach(e => dtos.Add(Convert(e)));
            return dtos;
        }

        /// <summary>
        /// A dictionary hit is returned whatever includeRelatedData says; on a miss the issue is
        /// loaded and converted, and a null issue gives null.
        /// </summary>
        public TestPlan PlanGet(int planId, bool includeRelatedData = true)
        {
            if (_cachedTestPlans.ContainsKey(planId))
            {
                return _cachedTestPlans[planId];
            }

            var entity = GeminiContext.Issues.Get(planId);

            var dto = ConvertPlan(entity, includeRelatedData);
            return dto;
        }

        public IssueDto PlanCreate(Issue entity)
        {
            return _issueManager.Create(entity);
        }

        /// <summary>
        /// The stored plan entry is dropped after the update so the next PlanGet rebuilds it from
        /// the updated issue.
        /// </summary>
        public IssueDto PlanUpdate(Issue entity)
        {
            var dto = _issueManager.Update(entity, true);

            if (_cachedTestPlans.ContainsKey(entity.Id))
            {
                _cachedTestPlans.Remove(entity.Id);
            }

            return dto;
        }

        /// <summary>
        /// Deletes the issue first, then drops any stored entry for the same id.
        /// </summary>
        public void PlanDelete(int planId)
        {
            _issueManager.Delete(planId);

            if (_cachedTestPlans.ContainsKey(planId))
            {
                _cachedTestPlans.Remove(planId);
            }
        }

        public List<TestCaseDto> ConvertCase(List<IssueDto> issues, int? planId)
        {
            var dtos = new List<TestCaseDto>(issues.Count);
            issues.ForEach(i => dtos.Add(ConvertCase(i, planId)));
            return dtos;
        }

        /// <summary>
        /// Wraps the issue and sets HasPassed from the case's last run status, scoped to planId
        /// when one is given; ItemLinkedCaseGetAll passes null.
        /// </summary>
        public TestCaseDto ConvertCase(IssueDto issue, int? planId)
        {
            var dto = new TestCaseDto(issue);

            dto.HasPassed = GeminiContext.Tests.GetCaseLastRunStatus(issue.Entity.Id, planId);

            return dto;
        }

        /// <summary>
        /// Each plan case is reloaded through the issue manager and scored against this plan; the
        /// list keeps the store's order, which TestRunCreate turns into run case numbering.
        /// </summary>
        public List<TestCaseDto> PlanCaseGetAll(int planId)
        {
            //Get all cases relating to this plan
            var dtos = new List<TestCaseDto>();
            var entities = GeminiContext.Tests.GetPlanCases(planId);
            foreach (var entity in entities)
            {
                dtos.Add(ConvertCase(_issueManager.Get(entity.Id, false), planId));
            }
            return dtos;
        }

        public List<TestRunStep> CaseRunGetAll(int caseId)
        {
            //Get all test runs by case
            var entities = GeminiContext.Tests.GetCaseRuns(caseId);
            return entities;
        }

        public List<TestRunDto> PlanRunGetAll(int planId)
        {
            var dtos = new List<TestRunDto>();
            var entities = GeminiContext.Tests.GetPlanRuns(planId);
            foreach (var entity in entities)
            {
                dtos.Add(Convert(entity));
            }
            return dtos;
        }

        /// <summary>
        /// Appends the mapping after the last one returned for the plan: if that mapping has
        /// TestCaseOrder 3, the new one gets 4; a plan with no mappings starts at 1. The value
        /// comes from the last element in the returned order, not from the largest order.
        /// </summary>
        public void TestPlanTestCaseMappingCreate(TestPlanTestCase mapping)
        {
            var mappings = GeminiContext.Tests.GetTestPlanTestCaseMappings(mapping.TestPlanId);
            int testCaseNumber = 1;
            if (mappings.Any())
            {
                testCaseNumber = mappings.Last().TestCaseOrder + 1;
            }
            mapping.TestCaseOrder = testCaseNumber;
            GeminiContext.Tests.TestPlanTestCaseMappingCreate(mapping);
        }

        //BASIC METHODS
        public TestCase CaseGet(int caseId, bool getPlan = true)
        {
            //Check cache first to save constant reloading
            if (_cachedTestCases.ContainsKey(caseId))
            {
                // A hit ignores getPlan, so the returned case carries whatever TestPlans it had
                // when it was stored.
                return _cachedTestCases[caseId];
            }

            //Get via business layer
            var entity = GeminiContext.Issues.Get(caseId);

            //Convert to Dto
            var dto = ConvertCase(entity, getPlan);
            return dto;
        }

        public IssueDto CaseCreate(Issue entity)
        {
            return _issueManager.Create(entity);
        }

        /// <summary>
        /// The stored case entry is dropped after the update so CaseGet reloads it.
        /// </summary>
        public IssueDto CaseUpdate(Issue entity)
        {
            var dto = _issueManager.Update(entity, true);

            if (_cachedTestCases.ContainsKey(entity.Id))
            {
                _cachedTestCases.Remove(entity.Id);
            }
            return dto;
        }

        public void CaseDelete(int caseId)
        {
            _issueManager.Delete(caseId);

            if (_cachedTestCases.ContainsKey(caseId))
            {
                _cachedTestCases.Remove(caseId);
            }
        }

        #region Case Steps
        /// <summary>
        /// TestRunCreate uses an empty result here to leave a case out of a new run.
        /// </summary>
        public List<TestCaseStep> CaseStepGetAll(int caseId)
        {
            var entities = GeminiContext.Tests.GetTestCaseSteps(caseId);

            return entities;
        }

        public TestCaseStep CaseStepGet(int stepId)
        {
            var entity = GeminiContext.Tests.TestCaseStepGet(stepId);
            return entity;
        }

        public TestCaseStep CaseStepCreate(TestCaseStep entity)
        {
            entity = GeminiContext.Tests.TestCaseStepUpdate(entity);

            return entity;
        }

        public TestCaseStep CaseStepUpdate(TestCaseStep entity)
        {
            var stored = GeminiContext.Tests.TestCaseStepGet(entity.Id);

            entity = GeminiContext.Tests.TestCaseStepUpdate(entity);

            return entity;
        }

        /// <summary>
        /// Loads the stored step by id and deletes it through the entity overload.
        /// </summary>
        public void CaseStepDelete(int stepId)
        {
            var dbEntity = GeminiContext.Tests.TestCaseStepGet(stepId);
            CaseStepDelete(dbEntity);
        }

        public void CaseStepDelete(TestCaseStep entity)
        {
            GeminiContext.Tests.TestCaseStepDelete(entity);
        }
        #endregion

        #region Cases Linked Items
        /// <summary>
        /// Looks up the link record for the given id, then returns the issue that record points to
        /// through its IssueId.
        /// </summary>
        public IssueDto CaseLinkedItemsGet(int issueId)
        {
            var entity = GeminiContext.Tests.TestCaseTestIssueGet(issueId);
            var dto = _issueManager.Get(entity.IssueId, false);
            return dto;
        }

        /// <summary>
        /// Loads every case-to-issue link and filters in memory by case id; the result has one
        /// issue per matching link, in link order.
        /// </summary>
        public List<IssueDto> CaseLinkedItemGetAll(int caseId)
        {
            var dtos = new List<IssueDto>();
            var entities = GeminiContext.Tests.TestCaseTestIssueGetAll().FindAll(x => x.TestCaseId == caseId);
            foreach (var entity in entities)
            {
                dtos.Add(_issueManager.Get(entity.IssueId, false));
            }
            return dtos;
        }

        /// <summary>
        /// Both timestamps are set in UTC and the creator is the current user.
        /// </summary>
        public TestCaseTestIssue CaseLinkedItemCreate(int caseId, int issueId)
        {
            var entity = new TestCaseTestIssue()
            {
                Created = DateTime.UtcNow,
                CreatedBy = UserContext.User.Entity.Id,
                IssueId = issueId,
                TestCaseId = caseId,
                Revised = DateTime.UtcNow
            };

            return GeminiContext.Tests.TestCaseTestIssueCreate(entity);
        }

        public void CaseLinkedItemDelete(int caseId, int issueId)
        {
            GeminiContext.Tests.TestCaseTestIssueDelete(caseId, issueId);
        }
        #endregion

        /// <summary>
        /// The store returns the case's plans as issues, converted without related data. With
        /// includeData, cases and runs are added directly: runs are the stored entities, not passed
        /// through Convert, so their dates stay unconverted, and IssuesTesting is not filled.
        /// </summary>
        public List<TestPlan> CasePlansGetAll(int caseId, bool includeData = false)
        {
            var caseIds = GeminiContext.Tests.GetCasePlans(caseId);
            var plans = ConvertPlan(caseIds, false);
            if (includeData)
            {
                foreach (var dto in plans)
                {
                    dto.TestCases = ConvertCase(GeminiContext.Tests.GetPlanCases(dto.Item.Id));
                    dto.TestRuns = GeminiContext.Tests.GetPlanRuns(dto.Item.Id);
                }
            }
            return plans;
        }

        /// <summary>
        /// Collects the plans of every case that contains the issue, keeps each plan once, then
        /// fills each plan's cases and stored runs. Example: if cases A and B both belong to plan
        /// 10, plan 10 is added while handling A and removed from B's list.
        /// </summary>
        public List<TestPlan> IssuePlansGetAll(int issueId)
        {
            var linkedCases = ItemLinkedCaseGetAll(issueId);

            var data = new List<TestPlan>();
            foreach (var lc in linkedCases)
            {
                var plans = ConvertPlan(GeminiContext.Tests.GetCasePlans(lc.Entity.Id), false);
                // Remove duplicate cases testing the issue
                plans.RemoveAll(p => data.Find(d => d.Item.Entity.Id == p.Item.Entity.Id) != null);
                if (plans.Count > 0)
                {
                    data.AddRange(plans);
                }
            }

            foreach (var dto in data)
            {
                dto.TestCases = ConvertCase(GeminiContext.Tests.GetPlanCases(dto.Item.Id));
                dto.TestRuns = GeminiContext.Tests.GetPlanRuns(dto.Item.Id);
            }

            return data;
        }

        //Test Run Methods
        public bool DeleteRunFromCache(int runId)
        {
            // Returns true only when an entry for the run existed and was removed.
            return _cachedTestRuns.Remove(runId);
        }

        /// <summary>
        /// On a miss the run is loaded and converted with related data, which also stores it, so
        /// later calls return the same dto until it is removed.
        /// </summary>
        public TestRunDto RunGet(int runId)
        {
            if (_cachedTestRuns.ContainsKey(runId))
            {
                return _cachedTestRuns[runId];
            }

            var entity = GeminiContext.Tests.TestRunGet(runId);
            var dto = Convert(entity, true);

            return dto;
        }

        public List<IssueDto> RunCaseGetAll(int runId)
        {
            var dtos = new List<IssueDto>();
            var entities = GeminiContext.Tests.GetTestRunCases(runId);
            foreach (var entity in entities)
            {
                dtos.Add(_issueManager.Get(entity.TestCaseId, false));
            }

            return dtos;
        }

        public TestRunStep RunStepGet(int runId, int stepId)
        {
            var entity = GeminiContext.Tests.GetTestRunStep(runId, stepId);
            return entity;
        }

        /// <summary>
        /// Each attachment is added to the first run step whose StepId matches; an attachment with
        /// no matching step is dropped from the result.
        /// </summary>
        public List<TestRunStep> RunStepGetAll(int runId)
        {
            List<TestRunStep> entities = GeminiContext.Tests.GetTestRunSteps(runId);
            var attachments = GeminiContext.Tests.GetTestRunAttachments(runId, false);
            foreach (var runAttachment in attachments)
            {
                var runStep = entities.Find(s => s.StepId == runAttachment.StepId);
                if (runStep != null)
                {
                    runStep.Attachments.Add(runAttachment);
                }
            }
            return entities;
        }

        public TestRunStep RunStepCreate(TestRunStep step)
        {
            step = GeminiContext.Tests.TestRunStepCreate(step);

            return step;
        }

        public TestRunStep RunStepUpdate(TestRunStep step)
        {
            step = GeminiContext.Tests.TestRunStepUpdate(step);
            return step;
        }

        public void RunStepDelete(int id)
        {
            GeminiContext.Tests.TestRunStepDelete(id);
        }

        /// <summary>
        /// Stores the run first so the returned entity's Id and TestPlanId can be used, then copies
        /// every plan case that has steps into a run case and its steps into run steps with empty
        /// actual results and no pass state.
        /// </summary>
        public TestRunDto TestRunCreate(TestRun entity)
        {
            entity = GeminiContext.Tests.TestRunCreate(entity);

            //Get test cases against this plan
            var caseIds = PlanCaseGetAll(entity.TestPlanId);

            //Foreach Test Case, create Test Run Case, then for each step, create Test Run Step
            for (int i = 0; i < caseIds.Count; i++)
            {
                // Order is i + 1 counted over all plan cases, including those skipped for having
                // no steps. Example: with three cases where the second has no steps, the run cases
                // get Order 1 and 3.
                var caseId = caseIds[i];
                var planCase = new TestRunCase()
                {
                    HasPassed = null,
                    ProjectId = entity.ProjectId,
                    TestRunId = entity.Id,
                    TestCaseId = caseId.Entity.Id,
                    Order = i + 1
                };

                //Get all steps for this case
                var steps = CaseStepGetAll(caseId.Entity.Id);
                // A case without steps gets no run case, so it does not appear in the run.
                if (steps.Any())
                {
                    GeminiContext.Tests.TestRunCaseCreate(planCase);

                    foreach (var s in steps)
                    {
                        var runStep = new TestRunStep()
                        {
                            ActualResult = String.Empty,
                            Description = s.Description,
                            ExpectedResult = s.ExpectedResult,
                            HasPassed = null,
                            StepId = s.Id,
                            StepOrder = s.StepOrder,
                            TestCaseId = s.TestCaseId,
                            TestCaseOrder = i + 1,
                            TestRunId = entity.Id,
                            CreatedBy = entity.CreatedBy // TestLab use the run creator as the step doer
                        };
                        GeminiContext.Tests.TestRunStepCreate(runStep);
                    }
                }
            }

            // Converted with related data, so the new run is also put in the run dictionary.
            var dto = Convert(entity, true);

            return dto;
        }

        /// <summary>
        /// Revised is shifted from the user's time zone back to UTC before storing, reversing
        /// ConvertDates; the stored entry is dropped and the run is converted again with related
        /// data, which stores the fresh dto.
        /// </summary>
        public TestRunDto RunUpdate(TestRun entity)
        {
            entity.Revised = entity.Revised.ToUtc(_userManager.UserContext.User.TimeZone);
            entity = GeminiContext.Tests.TestRunUpdate(entity);

            if (_cachedTestRuns.ContainsKey(entity.Id))
            {
                _cachedTestRuns.Remove(entity.Id);
            }

            var dto = Convert(entity, true);

            return dto;
        }

        public void RunDelete(int planId, int runId)
        {
            //delete all steps for that run bafore deleting the run(to avoid foreign key reference violations).
            var run = RunGet(runId);
            if (run != null)
            {
                foreach (var step in run.Entity.Steps)
                {
                    GeminiContext.Tests.TestRunStepDelete(step.Id);
                }
                foreach (var testCase in run.Entity.Cases)
                {
                    GeminiContext.Tests.TestRunCaseDelete(testCase.Id);
                }
                GeminiContext.Tests.TestRunDelete(runId);

            }
        }

        /// <summary>
        /// Get All test Run Steps for a Case grouped by Test Run Steps.
        /// </summary>
        /// <param name="caseId">Case Id.</param>
        /// <returns>IEnumerable of Test Run Steps</returns>
        public IEnumerable<TestRunStep> CaseStepGetLatestStepResults(int caseId)
        {
            return GeminiContext.Tests.CaseStepGetLatestSteps(caseId);
        }

        /// <summary>
        /// Create a new attachment.
        /// </summary>
        /// <param name="attachment">Fully populated Attachment entitity.</param>
        /// <returns>Fully populated Attachment Entitity.</returns>
        public TestAttachment RunStepAttachmentCreate(TestAttachment attachment)
        {
            return GeminiContext.Tests.CreateTestAttachment(attachment);
        }

        /// <summary>
        /// Finds the cases that contain the item, returns an empty list when there are none, and
        /// otherwise loads them in one filtered query, including closed ones, with the ids joined
        /// by "|". The cases are scored without a plan scope.
        /// </summary>
        public List<TestCaseDto> ItemLinkedCaseGetAll(int id)
        {
            var linkedCases = GeminiContext.Tests.GetCasesContainingIssue(id);
            var caseIds = linkedCases.Select(tc => tc.TestCaseId);
            if(!caseIds.Any())
            {
                return new List<TestCaseDto>();
            }

            IssuesFilter filter = new IssuesFilter()
            {
                IncludeClosed = true,
                GroupDependencies = false,
                Issues = caseIds.ToDelimited("|")
            };

            IssueManager manager = new IssueManager(this.Cache, this.UserContext, this.GeminiContext);
            List<IssueDto> issues = manager.GetFiltered(filter, false);
            var cases = ConvertCase(issues, null);
            return cases;

        }

        public void DeleteAttachment(TestAttachment testAttachment)
        {
            // Only the attachment's Id is passed to the store.
            GeminiContext.Tests.DeleteTestAttachment(testAttachment.Id);
        }

        public List<TestAttachment> GetRunStepAttachments(int runId, int stepId, bool includeData)
        {
            // includeData is passed through to the store unchanged.
            return GeminiContext.Tests.GetTestRunStepAttachments(runId, stepId, includeData);
        }
    }
}
