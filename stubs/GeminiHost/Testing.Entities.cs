// Stands in for the Gemini host's API: Solvalix.Gemini.Commons.Entity and .Meta (the host's stored
// records: issue types, templates, custom fields, the test plan/case/run records and screens) as far as
// the Testing app uses them.
using System;
using System.Collections.Generic;
using Solvalix.Foundation.Commons.Entity;
using Solvalix.Gemini.Commons.Meta;

namespace Solvalix.Gemini.Commons.Entity
{
    public partial class User
    {
        /// <summary>
        /// The user's language (the texts' culture name).
        /// </summary>
        public string Language { get; set; }
    }

    /// <summary>
    /// A search over the host's issues. Lists are "|"-joined ids; Source is matched against the issues'
    /// OriginatorData, % standing for any text.
    /// </summary>
    public partial class IssuesFilter
    {
        public int UserId { get; set; }

        public string SearchKeywords { get; set; }

        public string Types { get; set; }

        public string Issues { get; set; }

        public bool IncludeClosed { get; set; }

        public bool GroupDependencies { get; set; }

        public string Source { get; set; }

        public IssueOriginatorType? SourceType { get; set; }
    }

    /// <summary>
    /// A type of issue in a project template; Tag marks the types apps own ("PLAN", "CASE").
    /// </summary>
    public partial class IssueType
    {
        public int Id { get; set; }

        public string Tag { get; set; }

        public int TemplateId { get; set; }

        public string Label { get; set; }

        public string Color { get; set; }

        public string Image { get; set; }

        /// <summary>
        /// The fields the type's create, edit and view screens show.
        /// </summary>
        public Screen Screen { get; set; }
    }

    /// <summary>
    /// A project template installed in the host.
    /// </summary>
    public partial class InstalledProjectTemplate
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A custom field of a project template.
    /// </summary>
    public partial class CustomField
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string ScreenLabel { get; set; }

        public string ScreenTooltip { get; set; }

        public int MaxLen { get; set; }

        /// <summary>
        /// "T" text, "R" rich text, "C" lookup list, ...
        /// </summary>
        public string Type { get; set; }

        public int TemplateId { get; set; }

        public string LookupName { get; set; }

        public string LookupValueField { get; set; }

        public string LookupTextField { get; set; }

        public string LookupSortField { get; set; }

        public bool ShowInAttributes { get; set; }
    }

    /// <summary>
    /// A custom field's value on one issue.
    /// </summary>
    public partial class CustomFieldData
    {
        public int Id { get; set; }

        public int CustomFieldId { get; set; }

        public int IssueId { get; set; }

        public int ProjectId { get; set; }

        public string Data { get; set; }
    }

    /// <summary>
    /// A test run of a plan: its cases and steps with their results; HasPassed is null while it runs.
    /// </summary>
    public partial class TestRun : BaseEntity
    {
        public int ProjectId { get; set; }

        public int TestPlanId { get; set; }

        public string Summary { get; set; }

        public string Description { get; set; }

        public int CreatedBy { get; set; }

        public bool? HasPassed { get; set; }

        public List<TestRunCase> Cases { get; set; } = new List<TestRunCase>();

        public List<TestRunStep> Steps { get; set; } = new List<TestRunStep>();
    }

    /// <summary>
    /// A case in a test run, at its place (Order) in the run.
    /// </summary>
    public partial class TestRunCase
    {
        public int Id { get; set; }

        public int TestRunId { get; set; }

        public int TestCaseId { get; set; }

        public int ProjectId { get; set; }

        public int Order { get; set; }

        public bool? HasPassed { get; set; }
    }

    /// <summary>
    /// A case step as run in a test run: the step's text then, the actual result, and the outcome
    /// (null pending, true passed, false failed).
    /// </summary>
    public partial class TestRunStep
    {
        public int Id { get; set; }

        public int TestRunId { get; set; }

        /// <summary>
        /// The case step (TestCaseStep.Id) this run step comes from.
        /// </summary>
        public int StepId { get; set; }

        public int TestCaseId { get; set; }

        public int StepOrder { get; set; }

        public int TestCaseOrder { get; set; }

        public string Description { get; set; }

        public string ExpectedResult { get; set; }

        public string ActualResult { get; set; }

        public string Data { get; set; }

        public bool? HasPassed { get; set; }

        public DateTime? TestDate { get; set; }

        public int CreatedBy { get; set; }

        public List<TestAttachment> Attachments { get; set; } = new List<TestAttachment>();
    }

    /// <summary>
    /// A step of a test case: what to do and what should happen, at its place (StepOrder).
    /// </summary>
    public partial class TestCaseStep : BaseEntity
    {
        public int TestCaseId { get; set; }

        public int StepOrder { get; set; }

        public string Description { get; set; }

        public string ExpectedResult { get; set; }

        /// <summary>
        /// The step's last result, filled in for display; not stored.
        /// </summary>
        public bool? HasPassed { get; set; }

        public int CreatedBy { get; set; }
    }

    /// <summary>
    /// A case in a plan, at its place (TestCaseOrder).
    /// </summary>
    public partial class TestPlanTestCase : BaseEntity
    {
        public int TestPlanId { get; set; }

        public int TestCaseId { get; set; }

        public int TestCaseOrder { get; set; }

        public int CreatedBy { get; set; }
    }

    /// <summary>
    /// An issue a test case tests.
    /// </summary>
    public partial class TestCaseTestIssue : BaseEntity
    {
        public int TestCaseId { get; set; }

        public int IssueId { get; set; }

        public int CreatedBy { get; set; }
    }

    /// <summary>
    /// A file attached to a step of a test run.
    /// </summary>
    public partial class TestAttachment
    {
        public int Id { get; set; }

        public int TestRunId { get; set; }

        public int StepId { get; set; }

        public int ProjectId { get; set; }

        public int CreatedBy { get; set; }

        public string FileName { get; set; }

        public string ContentType { get; set; }

        public int ContentLength { get; set; }

        public byte[] FileData { get; set; }
    }
}

namespace Solvalix.Gemini.Commons.Meta
{
    /// <summary>
    /// The fields an issue type's create, edit and view screens show.
    /// </summary>
    public partial class Screen
    {
        public List<ScreenField> Create { get; set; } = new List<ScreenField>();

        public List<ScreenField> Edit { get; set; } = new List<ScreenField>();

        public List<ScreenField> View { get; set; } = new List<ScreenField>();
    }

    /// <summary>
    /// A field on a screen: a standard field (Id its name), a custom field (Id its id) or an app's
    /// widget (Id its control GUID).
    /// </summary>
    public partial class ScreenField
    {
        public enum FieldType
        {
            Standard,
            CustomField,
            Widget
        }

        public string Id { get; set; }

        public string Label { get; set; }

        public FieldType Type { get; set; }

        public int Sequence { get; set; }

        /// <summary>
        /// The project groups that see the field.
        /// </summary>
        public List<int> ProjectGroups { get; set; } = new List<int>();
    }
}
