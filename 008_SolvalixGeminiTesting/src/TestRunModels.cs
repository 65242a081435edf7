using System.Collections.Generic;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Models;

namespace Solvalix.Gemini.Testing
{
    /// <summary>
    /// Model of runplayer.cshtml: the run selector and the plan before a run (ValidToRun when the plan
    /// has steps), or the run being played (RunPlaying, RunnerInfo). NonTestProject holds the project
    /// and issue type (Key, Value) that items raised during the run are created with.
    /// </summary>
    public class TestRunModel
    {
        public TestRunInfo RunnerInfo { get; set; }
        public BaseTestInfo Info { get; set; }
        public bool RunPlaying { get; set; }
        public bool ValidToRun { get; set; }
        public Pair<int, int> NonTestProject { get; set; }
        public ComboBoxFieldModel RunModel { get; set; }
        public TestPlan Plan { get; set; }
    }

    /// <summary>
    /// The run's cases and the steps of the case being played.
    /// </summary>
    public class TestRunInfo
    {
        public List<TestCase> Cases { get; set; }
        public List<TestRunnerInfo> RunInfo { get; set; }
        public BaseTestInfo Info { get; set; }
    }

    /// <summary>
    /// A step as the player shows it. State is 0 pending, 1 passed, 2 failed; Active steps are the ones
    /// up to the first pending one, CurrentStep the one to play; the texts are HTML-encoded.
    /// </summary>
    public class TestRunnerInfo
    {
        public int StepId { get; set; }
        public bool Active { get; set; }
        public int State { get; set; }
        public string ExpectedResults { get; set; }
        public string Description { get; set; }
        public string ActualResult { get; set; }
        public bool CurrentStep { get; set; }
        public bool AllowReset { get; set; }
        public string Title { get; set; }
        public List<TestAttachment> Attachments { get; set; }
    }
}
