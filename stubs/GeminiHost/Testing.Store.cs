// Stands in for the Gemini host's API: the host's repositories behind IGeminiContext that the Testing
// app reads and writes (Tests, Meta, ProjectTemplates, CustomFields), kept in memory.
namespace Solvalix.Gemini.Contracts.Business
{
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Infrastructure;

    public partial interface IGeminiContext
    {
        TestStore Tests { get; }

        MetaStore Meta { get; }

        MemoryStore<InstalledProjectTemplate> ProjectTemplates { get; }

        CustomFieldStore CustomFields { get; }
    }
}

namespace Solvalix.Gemini.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;
    using Solvalix.Gemini.Commons.Entity;

    public partial class GeminiContext
    {
        private TestStore m_Tests;

        /// <summary>
        /// The test plans' cases, steps, links, runs and attachments.
        /// </summary>
        public TestStore Tests
        {
            get { return m_Tests ?? (m_Tests = new TestStore(this)); }
        }

        public MetaStore Meta { get; } = new MetaStore();

        public MemoryStore<InstalledProjectTemplate> ProjectTemplates { get; } = new MemoryStore<InstalledProjectTemplate>();

        public CustomFieldStore CustomFields { get; } = new CustomFieldStore();
    }

    /// <summary>
    /// What a database hands out: copies, so that changes reach the store only through its writes.
    /// </summary>
    internal static class Stored
    {
        public static T Copy<T>(T item)
        {
            return item == null ? item : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(item));
        }

        public static List<T> CopyAll<T>(IEnumerable<T> items)
        {
            return items.Select(Copy).ToList();
        }
    }

    /// <summary>
    /// The issue types of the project templates.
    /// </summary>
    public partial class MetaStore
    {
        private readonly List<IssueType> m_Types = new List<IssueType>();

        public List<IssueType> TypeGet()
        {
            return Stored.CopyAll(m_Types);
        }

        /// <summary>
        /// Stores the type, giving it the next id.
        /// </summary>
        public IssueType TypeCreate(IssueType type)
        {
            type.Id = m_Types.Count == 0 ? 1 : m_Types.Max(t => t.Id) + 1;
            m_Types.Add(Stored.Copy(type));

            return type;
        }
    }

    /// <summary>
    /// The custom fields and their values on issues.
    /// </summary>
    public partial class CustomFieldStore
    {
        private readonly List<CustomField> m_Fields = new List<CustomField>();
        private readonly List<CustomFieldData> m_Data = new List<CustomFieldData>();

        public List<CustomField> GetAll()
        {
            return Stored.CopyAll(m_Fields);
        }

        public CustomField Create(CustomField field)
        {
            field.Id = m_Fields.Count == 0 ? 1 : m_Fields.Max(f => f.Id) + 1;
            m_Fields.Add(Stored.Copy(field));

            return field;
        }

        /// <summary>
        /// The values on the issue.
        /// </summary>
        public List<CustomFieldData> GetData(int issueId)
        {
            return Stored.CopyAll(m_Data.Where(d => d.IssueId == issueId));
        }

        /// <summary>
        /// Stores the field's value on its issue, in place of the one it had.
        /// </summary>
        public CustomFieldData SaveData(CustomFieldData data)
        {
            m_Data.RemoveAll(d => d.CustomFieldId == data.CustomFieldId && d.IssueId == data.IssueId);
            data.Id = m_Data.Count == 0 ? 1 : m_Data.Max(d => d.Id) + 1;
            m_Data.Add(Stored.Copy(data));

            return data;
        }
    }

    /// <summary>
    /// The test data of plans and cases (which are issues): plan-case mappings, case steps, the
    /// issues cases test, runs with their cases, steps and attachments.
    /// </summary>
    public partial class TestStore
    {
        private readonly GeminiContext m_Context;
        private readonly List<TestPlanTestCase> m_Mappings = new List<TestPlanTestCase>();
        private readonly List<TestCaseStep> m_Steps = new List<TestCaseStep>();
        private readonly List<TestCaseTestIssue> m_Links = new List<TestCaseTestIssue>();
        private readonly List<TestRun> m_Runs = new List<TestRun>();
        private readonly List<TestRunCase> m_RunCases = new List<TestRunCase>();
        private readonly List<TestRunStep> m_RunSteps = new List<TestRunStep>();
        private readonly List<TestAttachment> m_Attachments = new List<TestAttachment>();
        private int m_LastId;

        public TestStore(GeminiContext context)
        {
            m_Context = context;
        }

        /// <summary>
        /// Ids are given from one sequence.
        /// </summary>
        private int NextId()
        {
            return ++m_LastId;
        }

        /// <summary>
        /// Puts the copy in place of the stored item of the same id.
        /// </summary>
        private static T Replace<T>(List<T> items, T item, Func<T, bool> same)
        {
            var index = items.FindIndex(i => same(i));
            if (index < 0)
            {
                throw new InvalidOperationException($"No {typeof(T).Name} to update.");
            }

            items[index] = Stored.Copy(item);

            return item;
        }

        #region Plans and cases

        /// <summary>
        /// The plan's case issues in plan order.
        /// </summary>
        public List<Issue> GetPlanCases(int planId)
        {
            return GetTestPlanTestCaseMappings(planId).Select(m => m_Context.Issues.Get(m.TestCaseId)).Where(i => i != null).ToList();
        }

        /// <summary>
        /// The plan issues the case is in.
        /// </summary>
        public List<Issue> GetCasePlans(int caseId)
        {
            return m_Mappings.Where(m => m.TestCaseId == caseId).Select(m => m.TestPlanId).Distinct().Select(m_Context.Issues.Get).Where(i => i != null).ToList();
        }

        /// <summary>
        /// The plan's case mappings in plan order.
        /// </summary>
        public List<TestPlanTestCase> GetTestPlanTestCaseMappings(int planId)
        {
            return Stored.CopyAll(m_Mappings.Where(m => m.TestPlanId == planId).OrderBy(m => m.TestCaseOrder).ThenBy(m => m.Id));
        }

        public TestPlanTestCase TestPlanTestCaseMappingCreate(TestPlanTestCase mapping)
        {
            mapping.Id = NextId();
            m_Mappings.Add(Stored.Copy(mapping));

            return mapping;
        }

        public void TestPlanTestCaseMappingDelete(int planId, int caseId)
        {
            m_Mappings.RemoveAll(m => m.TestPlanId == planId && m.TestCaseId == caseId);
        }

        /// <summary>
        /// The case's result in its last run (of the plan, when one is given): failed when a step
        /// failed, passed when all passed, null when a step is pending or the case never ran.
        /// </summary>
        public bool? GetCaseLastRunStatus(int caseId, int? planId)
        {
            var run = m_RunSteps.Where(s => s.TestCaseId == caseId).Select(s => m_Runs.Find(r => r.Id == s.TestRunId))
                .Where(r => r != null && (!planId.HasValue || r.TestPlanId == planId.Value)).OrderBy(r => r.Id).LastOrDefault();
            if (run == null)
            {
                return null;
            }

            var steps = m_RunSteps.FindAll(s => s.TestRunId == run.Id && s.TestCaseId == caseId);
            if (steps.Any(s => s.HasPassed == false))
            {
                return false;
            }

            return steps.All(s => s.HasPassed == true) ? true : (bool?)null;
        }

        /// <summary>
        /// Removes the case's steps, plan mappings and tested issues (its runs stay in their plans' history).
        /// </summary>
        public void TestCaseDelete(int caseId)
        {
            m_Steps.RemoveAll(s => s.TestCaseId == caseId);
            m_Mappings.RemoveAll(m => m.TestCaseId == caseId);
            m_Links.RemoveAll(l => l.TestCaseId == caseId);
        }

        /// <summary>
        /// Removes the plan's case mappings and its runs.
        /// </summary>
        public void TestPlanDelete(int planId)
        {
            m_Mappings.RemoveAll(m => m.TestPlanId == planId);
            foreach (var run in m_Runs.FindAll(r => r.TestPlanId == planId))
            {
                TestRunDelete(run.Id);
            }
        }

        #endregion Plans and cases

        #region Case steps

        /// <summary>
        /// The case's steps in step order.
        /// </summary>
        public List<TestCaseStep> GetTestCaseSteps(int caseId)
        {
            return Stored.CopyAll(m_Steps.Where(s => s.TestCaseId == caseId).OrderBy(s => s.StepOrder).ThenBy(s => s.Id));
        }

        public TestCaseStep TestCaseStepGet(int id)
        {
            return Stored.Copy(m_Steps.Find(s => s.Id == id));
        }

        /// <summary>
        /// Stores a new step; one without a place (StepOrder 0) goes after the case's last step.
        /// </summary>
        public TestCaseStep TestCaseStepCreate(TestCaseStep step)
        {
            step.Id = NextId();
            if (step.StepOrder == 0)
            {
                step.StepOrder = m_Steps.Where(s => s.TestCaseId == step.TestCaseId).Select(s => s.StepOrder).DefaultIfEmpty(0).Max() + 1;
            }

            if (step.Created == default(DateTime))
            {
                step.Created = step.Revised = DateTime.UtcNow;
            }

            m_Steps.Add(Stored.Copy(step));

            return step;
        }

        /// <summary>
        /// Stores the step's changes; a step without an id is a new one.
        /// </summary>
        public TestCaseStep TestCaseStepUpdate(TestCaseStep step)
        {
            if (step.Id == 0)
            {
                return TestCaseStepCreate(step);
            }

            step.Revised = DateTime.UtcNow;

            return Replace(m_Steps, step, s => s.Id == step.Id);
        }

        public void TestCaseStepDelete(TestCaseStep step)
        {
            m_Steps.RemoveAll(s => s.Id == step.Id);
        }

        /// <summary>
        /// Each step's run in the case's last run that ran it.
        /// </summary>
        public IEnumerable<TestRunStep> CaseStepGetLatestSteps(int caseId)
        {
            return Stored.CopyAll(m_RunSteps.Where(s => s.TestCaseId == caseId).GroupBy(s => s.StepId).Select(g => g.OrderBy(s => s.TestRunId).Last()));
        }

        #endregion Case steps

        #region Tested issues

        public TestCaseTestIssue TestCaseTestIssueGet(int id)
        {
            return Stored.Copy(m_Links.Find(l => l.Id == id));
        }

        public List<TestCaseTestIssue> TestCaseTestIssueGetAll()
        {
            return Stored.CopyAll(m_Links.OrderBy(l => l.Id));
        }

        public TestCaseTestIssue TestCaseTestIssueCreate(TestCaseTestIssue link)
        {
            link.Id = NextId();
            m_Links.Add(Stored.Copy(link));

            return link;
        }

        public void TestCaseTestIssueDelete(int caseId, int issueId)
        {
            m_Links.RemoveAll(l => l.TestCaseId == caseId && l.IssueId == issueId);
        }

        /// <summary>
        /// The links of the cases that test the issue.
        /// </summary>
        public List<TestCaseTestIssue> GetCasesContainingIssue(int issueId)
        {
            return Stored.CopyAll(m_Links.Where(l => l.IssueId == issueId).OrderBy(l => l.Id));
        }

        #endregion Tested issues

        #region Runs

        /// <summary>
        /// The run with its cases and steps, or null.
        /// </summary>
        public TestRun TestRunGet(int id)
        {
            var run = Stored.Copy(m_Runs.Find(r => r.Id == id));
            if (run != null)
            {
                run.Cases = GetTestRunCases(id);
                run.Steps = GetTestRunSteps(id);
            }

            return run;
        }

        /// <summary>
        /// The plan's runs, oldest first.
        /// </summary>
        public List<TestRun> GetPlanRuns(int planId)
        {
            return m_Runs.Where(r => r.TestPlanId == planId).OrderBy(r => r.Id).Select(r => TestRunGet(r.Id)).ToList();
        }

        /// <summary>
        /// The case's run steps in all runs, by run and step order.
        /// </summary>
        public List<TestRunStep> GetCaseRuns(int caseId)
        {
            return Stored.CopyAll(m_RunSteps.Where(s => s.TestCaseId == caseId).OrderBy(s => s.TestRunId).ThenBy(s => s.StepOrder));
        }

        /// <summary>
        /// Stores a new run (without its cases and steps, which are stored on their own).
        /// </summary>
        public TestRun TestRunCreate(TestRun run)
        {
            run.Id = NextId();
            if (run.Created == default(DateTime))
            {
                run.Created = run.Revised = DateTime.UtcNow;
            }

            m_Runs.Add(Stored.Copy(Bare(run)));

            return run;
        }

        public TestRun TestRunUpdate(TestRun run)
        {
            Replace(m_Runs, Bare(run), r => r.Id == run.Id);

            return run;
        }

        /// <summary>
        /// Removes the run with its cases, steps and attachments.
        /// </summary>
        public void TestRunDelete(int id)
        {
            m_Runs.RemoveAll(r => r.Id == id);
            m_RunCases.RemoveAll(c => c.TestRunId == id);
            m_RunSteps.RemoveAll(s => s.TestRunId == id);
            m_Attachments.RemoveAll(a => a.TestRunId == id);
        }

        /// <summary>
        /// The run's own fields, without its cases and steps.
        /// </summary>
        private static TestRun Bare(TestRun run)
        {
            return new TestRun()
            {
                Id = run.Id, Created = run.Created, Revised = run.Revised, ProjectId = run.ProjectId, TestPlanId = run.TestPlanId,
                Summary = run.Summary, Description = run.Description, CreatedBy = run.CreatedBy, HasPassed = run.HasPassed
            };
        }

        /// <summary>
        /// The run's cases in run order.
        /// </summary>
        public List<TestRunCase> GetTestRunCases(int runId)
        {
            return Stored.CopyAll(m_RunCases.Where(c => c.TestRunId == runId).OrderBy(c => c.Order));
        }

        public TestRunCase TestRunCaseCreate(TestRunCase runCase)
        {
            runCase.Id = NextId();
            m_RunCases.Add(Stored.Copy(runCase));

            return runCase;
        }

        public void TestRunCaseDelete(int id)
        {
            m_RunCases.RemoveAll(c => c.Id == id);
        }

        /// <summary>
        /// The run's steps by case order and step order (without their attachments).
        /// </summary>
        public List<TestRunStep> GetTestRunSteps(int runId)
        {
            return Stored.CopyAll(m_RunSteps.Where(s => s.TestRunId == runId).OrderBy(s => s.TestCaseOrder).ThenBy(s => s.StepOrder).ThenBy(s => s.Id));
        }

        /// <summary>
        /// The run's step for the case step, or null.
        /// </summary>
        public TestRunStep GetTestRunStep(int runId, int stepId)
        {
            return Stored.Copy(m_RunSteps.Find(s => s.TestRunId == runId && s.StepId == stepId));
        }

        public TestRunStep TestRunStepCreate(TestRunStep step)
        {
            step.Id = NextId();
            m_RunSteps.Add(Stored.Copy(step));

            return step;
        }

        /// <summary>
        /// Stores the step's text, result and date (its attachments are stored on their own).
        /// </summary>
        public TestRunStep TestRunStepUpdate(TestRunStep step)
        {
            var stored = Stored.Copy(step);
            stored.Attachments = new List<TestAttachment>();

            Replace(m_RunSteps, stored, s => s.Id == step.Id);

            return step;
        }

        public void TestRunStepDelete(int id)
        {
            m_RunSteps.RemoveAll(s => s.Id == id);
        }

        #endregion Runs

        #region Attachments

        /// <summary>
        /// The run's attachments; their bytes only when data is asked for.
        /// </summary>
        public List<TestAttachment> GetTestRunAttachments(int runId, bool data)
        {
            return WithData(m_Attachments.Where(a => a.TestRunId == runId), data);
        }

        public List<TestAttachment> GetTestRunStepAttachments(int runId, int stepId, bool data)
        {
            return WithData(m_Attachments.Where(a => a.TestRunId == runId && a.StepId == stepId), data);
        }

        public TestAttachment GetTestAttachment(int id, bool data)
        {
            return WithData(m_Attachments.Where(a => a.Id == id), data).FirstOrDefault();
        }

        public TestAttachment CreateTestAttachment(TestAttachment attachment)
        {
            attachment.Id = NextId();
            m_Attachments.Add(Stored.Copy(attachment));

            return attachment;
        }

        public void DeleteTestAttachment(int id)
        {
            m_Attachments.RemoveAll(a => a.Id == id);
        }

        private static List<TestAttachment> WithData(IEnumerable<TestAttachment> attachments, bool data)
        {
            var copies = Stored.CopyAll(attachments.OrderBy(a => a.Id));
            if (!data)
            {
                copies.ForEach(a => a.FileData = null);
            }

            return copies;
        }

        #endregion Attachments
    }
}
