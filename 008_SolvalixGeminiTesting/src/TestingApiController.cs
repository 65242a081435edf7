/*
 * Exposes authorized HTTP endpoints for reading and editing test cases, their steps, test plans
 * and test runs. Every action builds a fresh TestingManager from the controller's Cache,
 * UserContext and GeminiContext, so the controller holds no state of its own between requests.
 * Read actions fetch through the manager and call NotifyNotFound when the result is null or, for
 * lists, empty. Write actions pass the posted object to the manager, filling CreatedBy from the
 * signed-in user when the client left it at 0. Plan reads also attach each case's steps with one
 * CaseStepGetAll call per case.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Commons.Meta;
using Solvalix.Gemini.Infrastructure;
using Solvalix.Gemini.Infrastructure.Api;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Foundation.Commons.Security;
using Solvalix.Gemini.Infrastructure.Managers;

namespace Solvalix.Gemini.Testing
{
    public class TestingApiController : BaseApiController
    {

        [AuthorizeApi]
        [HttpGet]
        public List<IssueDto> GetCasesTestItems(int caseId)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            // An empty list is handled the same as a null one, so a case with no linked items also
            // reaches NotifyNotFound.
            var linkedItems = manager.CaseLinkedItemGetAll(caseId);
            
            if (linkedItems == null || linkedItems.Count == 0)
            {
                NotifyNotFound("Not Found");
            }

            return linkedItems;
        }

        [AuthorizeApi]
        [HttpGet]
        public TestCase GetCase(int caseId)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            var testcase = manager.CaseGet(caseId, true);

            if (testcase == null)
            {
                NotifyNotFound("Not Found");
            }
            
            return testcase;
        }


        [AuthorizeApi]
        [HttpGet]
        public List<TestCaseStep> GetCaseSteps(int caseId)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            // As with linked items, a case that exists but has zero steps is reported through
            // NotifyNotFound.
            var testcaseSteps = manager.CaseStepGetAll(caseId);

            if (testcaseSteps == null || testcaseSteps.Count == 0)
            {
                NotifyNotFound("Not Found");
            }

            return testcaseSteps;
        }

        [AuthorizeApi]
        [HttpGet]
        public TestCaseStep GetCaseStep(int stepId)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            var step = manager.CaseStepGet(stepId);

            if (step == null)
            {
                NotifyNotFound("Not Found");
            }

            return step;
        }

        [AuthorizeApi]
        [HttpPost]
        public TestCaseStep CreateCaseStep(TestCaseStep step)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            // CreatedBy of 0 means the client supplied no author, so the signed-in user's Id is
            // stamped in before the create; any nonzero value sent by the client is kept as is.
            if (step.CreatedBy == 0)
            {
                step.CreatedBy = UserContext.User.Entity.Id;
            }

            return manager.CaseStepCreate(step);
        }
        

        [HttpPost]
        [AuthorizeApi]
        public TestCaseStep UpdateCaseStep(TestCaseStep step)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            // Same defaulting as on create: a step posted with CreatedBy 0 by user Id 7 is saved
            // with CreatedBy 7.
            if (step.CreatedBy == 0)
            {
                step.CreatedBy = UserContext.User.Entity.Id;
            }

            return manager.CaseStepUpdate(step);
        }
        
        [HttpDelete]
        [AuthorizeApi]
        public void DeleteCaseStep(int stepId)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            // Nothing is returned, so the client learns nothing here about whether stepId existed.
            manager.CaseStepDelete(stepId);
        }

        [AuthorizeApi]
        [HttpGet]
        public TestPlan GetPlan(int planId)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            var plan = manager.PlanGet(planId, true);
            
            // Steps are loaded per case, so a plan with 5 cases makes 5 extra CaseStepGetAll
            // calls, and each case's Steps property is replaced by the loaded list.
            if (plan != null)
            {
                foreach(var testCase in plan.TestCases)
                {
                    testCase.Steps = manager.CaseStepGetAll(testCase.Id);
                }
            }

            if (plan == null)
            {
                NotifyNotFound("Not Found");
            }

            return plan;
        }

        [AuthorizeApi]
        [HttpGet]
        public List<TestCase> GetPlanCases(int planId)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            var plan = manager.PlanGet(planId, true);

            // Same step loading as GetPlan, but only the plan's TestCases list is returned, each
            // case carrying its Steps.
            if (plan != null)
            {
                foreach (var testCase in plan.TestCases)
                {
                    testCase.Steps = manager.CaseStepGetAll(testCase.Id);
                }
            }

            if (plan == null)
            {
                NotifyNotFound("Not Found");
            }

            return plan.TestCases;
        }
        
        [HttpPost]
        [AuthorizeApi]
        public TestRun CreateRun(TestRun run)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            if (run.CreatedBy == 0)
            {
                run.CreatedBy = UserContext.User.Entity.Id;
            }

            // Id 0 marks a new run and goes to TestRunCreate; any other Id updates the existing
            // run through RunUpdate. Both results are unwrapped via Entity, so the caller receives
            // the run object itself.
            if (run.Id == 0)
            {
                return manager.TestRunCreate(run).Entity;
            }
            else
            {
                return manager.RunUpdate(run).Entity;
            }

        }

        [AuthorizeApi]
        public List<TestRunStep> UpdateRunSteps(List<TestRunStep> steps)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);
            // Steps are saved one at a time in list order, and the posted list itself is returned
            // rather than the objects RunStepUpdate hands back.
            foreach(var step in steps)
            {
                manager.RunStepUpdate(step);
            }
            
            return steps;
        }

        [AuthorizeApi]
        public TestRunStep UpdateRunStep(TestRunStep step)
        {
            TestingManager manager = new TestingManager(Cache, UserContext, GeminiContext);

            // Unlike UpdateRunSteps, this returns the manager's result instead of the posted step.
            return manager.RunStepUpdate(step);

        }
    }
}
