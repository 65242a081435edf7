using System.Collections.Generic;
using System.Linq;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;

namespace Solvalix.Gemini.Testing
{
    /// <summary>
    /// Model of runhistory.cshtml and of the history export: a plan's runs, newest first.
    /// </summary>
    public class HistoryInfo
    {
        public int Id { get; set; }
        public IssueDto Plan { get; set; }
        public List<HistoryRunInfo> Runs { get; set; }
        public HistorySelected HistorySelected { get; set; }
    }

    /// <summary>
    /// A run in the history: its cases and the items raised while it ran; First marks the newest run.
    /// </summary>
    public class HistoryRunInfo
    {
        public int Id { get; set; }
        public TestRunDto Run { get; set; }
        public List<HistoryCaseInfo> Cases { get; set; }
        public bool First { get; set; }
        public HistoryIssuesRaised IssuesRaised { get; set; }
        public HistorySelected HistorySelected { get; set; }
    }

    /// <summary>
    /// A case of a run in the history: its run steps and the items raised from it.
    /// </summary>
    public class HistoryCaseInfo
    {
        public int Id { get; set; }
        public IssueDto Case { get; set; }
        public List<TestRunStep> RunSteps { get; set; }
        public bool First { get; set; }
        public HistoryIssuesRaised IssuesRaised { get; set; }
        public HistorySelected HistorySelected { get; set; }
    }

    /// <summary>
    /// What the page that led to the history pointed at (run, case, step, raised item); 0 for none.
    /// </summary>
    public class HistorySelected
    {
        public int SelectedRun { get; set; }
        public int SelectedCase { get; set; }
        public int SelectedStep { get; set; }
        public int SelectedIssue { get; set; }
    }

    /// <summary>
    /// Items raised during a run (or from one of its cases), with the selection to highlight.
    /// </summary>
    public class HistoryIssuesRaised
    {
        public HistoryIssuesRaised(IEnumerable<IssueDto> issues, HistorySelected historySelected)
        {
            Issues = issues.ToList();
            HistorySelected = historySelected;
        }

        public List<IssueDto> Issues { get; set; }
        public HistorySelected HistorySelected { get; set; }
    }
}
