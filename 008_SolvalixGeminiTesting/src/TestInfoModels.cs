using System.Collections.Generic;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;

namespace Solvalix.Gemini.Testing
{
    /// <summary>
    /// Which plan, case and run a widget shows; the ones that don't apply stay null.
    /// </summary>
    public class BaseTestInfo
    {
        public int? PlanId { get; set; }
        public int? CaseId { get; set; }
        public int? RunId { get; set; }
    }

    /// <summary>
    /// Model of casesteps.cshtml: a case's steps, each with its last result.
    /// </summary>
    public class StepInfo
    {
        public List<TestCaseStep> Steps { get; set; }
        public BaseTestInfo Info { get; set; }
    }

    /// <summary>
    /// Model of caseitems.cshtml: the items a case tests.
    /// </summary>
    public class IssuesInfo
    {
        public List<IssueDto> Issues { get; set; }
        public BaseTestInfo Info { get; set; }
    }

    /// <summary>
    /// Model of plancases.cshtml and itemcases.cshtml: cases with their last result.
    /// </summary>
    public class CaseInfo
    {
        public List<TestCaseDto> Cases { get; set; }
        public BaseTestInfo Info { get; set; }
    }

    /// <summary>
    /// Model of caseplans.cshtml (Plans) and planitems.cshtml (Plan and the Items its cases test).
    /// </summary>
    public class PlanInfo
    {
        public BaseTestInfo Info { get; set; }
        public List<TestPlan> Plans { get; set; }
        public IEnumerable<IssueDto> Items { get; set; }
        public TestPlan Plan { get; set; }
    }
}
