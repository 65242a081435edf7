// Stands in for the Gemini host's API: Solvalix.Gemini.Commons.Dto (issues, types, projects, custom
// fields, users and the test plan/case/run views the host hands the apps) as far as the Testing app uses them.
using System;
using System.Collections.Generic;
using Solvalix.Foundation.Commons.Enums;
using Solvalix.Gemini.Commons.Entity;

namespace Solvalix.Gemini.Commons.Dto
{
    public partial class IssueDto
    {
        /// <summary>
        /// The issue's status: Open, or Closed once it has a close date.
        /// </summary>
        public string Status
        {
            get { return Entity?.Closed.HasValue == true ? "Closed" : "Open"; }
        }

        public DateTime Revised
        {
            get { return Entity?.Revised ?? default(DateTime); }
        }

        public string OriginatorData
        {
            get { return Entity?.OriginatorData; }
        }

        /// <summary>
        /// The custom fields of the issue's template with their values on the issue.
        /// </summary>
        public CustomFieldDataList CustomFields { get; set; } = new CustomFieldDataList();

        /// <summary>
        /// Two views of the same issue (the same id) are equal.
        /// </summary>
        public override bool Equals(object other)
        {
            var issue = other as IssueDto;

            return issue != null && issue.Entity?.Id == Entity?.Id;
        }

        public override int GetHashCode()
        {
            return Entity?.Id ?? 0;
        }
    }

    /// <summary>
    /// An issue's custom field values; by name, null when the issue has no such field.
    /// </summary>
    public partial class CustomFieldDataList : List<CustomFieldDataDto>
    {
        public CustomFieldDataDto this[string name]
        {
            get { return Find(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }

    /// <summary>
    /// A custom field's value on an issue, with the field's name and the value as shown.
    /// </summary>
    public partial class CustomFieldDataDto
    {
        public string Name { get; set; }

        public string FormattedData { get; set; }

        public CustomFieldData Entity { get; set; }
    }

    public partial class CustomFieldDto
    {
        public CustomFieldDto()
        {
        }

        public CustomFieldDto(CustomFieldDto other)
        {
            Entity = other.Entity;
        }

        public CustomField Entity { get; set; }
    }

    public partial class IssueTypeDto
    {
        public IssueType Entity { get; set; }
    }

    public partial class UserContext
    {
        public ResourceManager ResourceManager { get; } = new ResourceManager();
    }

    /// <summary>
    /// The host's texts; the stand-in has English only (see ResourceKeys).
    /// </summary>
    public partial class ResourceManager
    {
        public string GetResource(string language, string key, Resourcing resourcing = Resourcing.Resource)
        {
            return key;
        }
    }

    /// <summary>
    /// A test plan: the plan issue, its cases, its runs and the issues its cases test.
    /// </summary>
    public partial class TestPlan
    {
        public IssueDto Item { get; set; }

        public List<TestCase> TestCases { get; set; } = new List<TestCase>();

        public List<TestRun> TestRuns { get; set; } = new List<TestRun>();

        public List<IssueDto> IssuesTesting { get; set; } = new List<IssueDto>();
    }

    /// <summary>
    /// A test case: the case issue, its steps, the plans it is in and the issues it tests.
    /// </summary>
    public partial class TestCase
    {
        public IssueDto Item { get; set; }

        public int Id
        {
            get { return Item.Entity.Id; }
        }

        public List<TestCaseStep> Steps { get; set; } = new List<TestCaseStep>();

        public List<TestPlan> TestPlans { get; set; } = new List<TestPlan>();

        public List<IssueDto> IssuesTesting { get; set; } = new List<IssueDto>();
    }

    /// <summary>
    /// A case issue with its last run result (null: never run or pending).
    /// </summary>
    public partial class TestCaseDto : IssueDto
    {
        public TestCaseDto(IssueDto issue)
        {
            Entity = issue.Entity;
            IssueKey = issue.IssueKey;
            Project = issue.Project;
            CustomFields = issue.CustomFields;
        }

        public bool? HasPassed { get; set; }
    }

    /// <summary>
    /// A test run with its project, its maker's name and its cases; BindingValue/BindingText list it
    /// in a run selector.
    /// </summary>
    public partial class TestRunDto
    {
        public TestRunDto()
        {
        }

        public TestRunDto(TestRun entity)
        {
            Entity = entity;
        }

        public TestRun Entity { get; set; }

        public Project Project { get; set; }

        public string CreatedBy { get; set; }

        public List<TestCase> TestCases { get; set; } = new List<TestCase>();

        public string BindingValue
        {
            get { return Entity.Id.ToString(); }
        }

        /// <summary>
        /// The run's summary and when it was made.
        /// </summary>
        public string BindingText
        {
            get { return $"{Entity.Summary} ({Entity.Created:yyyy-MM-dd HH:mm})"; }
        }
    }

    /// <summary>
    /// Time logged against a test run.
    /// </summary>
    public partial class TestRunTimeLogDto
    {
    }
}
