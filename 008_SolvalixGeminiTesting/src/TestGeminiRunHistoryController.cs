/*
 * Shows the history of test runs for a test plan issue as a widget and exports the same history as
 * an xlsx workbook. Show and HistoryReport both get their data from GetModel. GetModel loads the
 * plan, its runs newest first, each run's cases and steps, and the items raised from each run,
 * which it matches by an originator prefix of plan id and run id. Show passes the model to a Razor
 * view with HTML-encoded step text. HistoryReport asks for plain text and uses GemBox.Spreadsheet
 * to write a summary sheet plus one sheet per run. GetModel also reads the referring URL's source
 * value to mark the selected run, case, step and item.
 */
using Solvalix.Foundation.Commons.Enums;
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Foundation.Utility.Helpers;
using Solvalix.Gemini.Commons;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure.Apps;
using Solvalix.Gemini.Infrastructure.Helpers;
using Solvalix.Gemini.Models;
using GemBox.Spreadsheet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using HtmlHelper = Solvalix.Foundation.Utility.Helpers.HtmlHelper;

namespace Solvalix.Gemini.Testing
{
    /// <summary>
    /// The attributes register the class as a widget app with fixed identifiers.
    /// ValidateInput(false) turns off ASP.NET request validation for its actions, and OutputCache
    /// with Location None keeps responses from being cached.
    /// </summary>
    [AppControlGuid("AC93C4F9-B512-4A3D-8B37-BC3D5F83429D")]
    [ValidateInput(false)]
    [OutputCache(Duration = 0, NoStore = false, Location = System.Web.UI.OutputCacheLocation.None)]
    [AppAuthor("Solvalix")]
    [AppRequiresConfigScreen(false)]
    [AppType(AppTypeEnum.Widget)]
    [AppGuid("D074E9B2-4F1D-46D6-B594-192A562AB38A")]
    [AppKey("Sentry")]
    [AppName("Sentry")]
    [AppDescription("Sentry")]
    public class TestGeminiRunHistoryController : BaseAppController
    {
        /// <summary>
        /// Backing field for the lazily created manager; it stays null until TestingManager is
        /// first read.
        /// </summary>
        TestingManager _testingManager = null;
        /// <summary>
        /// Builds the manager on first read from Cache, UserContext and GeminiContext and reuses it
        /// for the rest of this controller instance; the setter can replace it.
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

        /// <summary>
        /// Looks up a resource string in the current user's language and wraps it as successful
        /// widget markup.
        /// </summary>
        private WidgetResult GetWidgetResult(string key)
        {
            var result = new WidgetResult
            {
                Markup =
                {
                    Html =
                        UserContext.ResourceManager.GetResource(UserContext.User.Entity.Language, key,
                            Resourcing.ResourceValue)
                },
                Success = true
            };

            return result;
        }

        /// <summary>
        /// The caption is the localized run history label.
        /// </summary>
        public override WidgetResult Caption(IssueDto issue)
        {
            var result = GetWidgetResult(ResourceKeys.RunHistory);
            return result;
        }

        /// <summary>
        /// Reads args.Entity.Id as the plan id and builds the model with html true, so step texts
        /// arrive HTML-encoded for the view.
        /// </summary>
        public override WidgetResult Show(IssueDto args = null)
        {
            var result = new WidgetResult();

            var model = GetModel(args.Entity.Id, true);

            // The runhistory view receives the deleteattachment view data flag set to false.
            result.Markup = new WidgetMarkup("views\\runhistory.cshtml", model, new ViewDataDictionary { { "deleteattachment", false } });
            result.Success = true;

            return result;
        }

        /// <summary>
        /// Served at runhistory/report/{issueId}; builds the model with html false so cells get
        /// plain stored text, then returns the workbook as a download.
        /// </summary>
        [AppUrl("runhistory/report/{issueId}")]
        public ActionResult HistoryReport(int issueId)
        {
            var model = GetModel(issueId, false);

            var file = ExcelHelper.GetExcel();

            // The first sheet summarizes the plan. Row 0 holds a plan link, the title and the
            // description as plain text, and rows 3 to 6 hold run totals. Widths are in 1/256 of a
            // character, so 10240 is about 40 characters before AutoFit resizes the column.
            var ws = file.Worksheets.Add("Test Plan");
            ws.Columns[0].Width = 10240;

            // HYPERLINK formula to the plan's item page under the user's base URL, with the issue
            // key as link text.
            ws.Cells[0, 0].Formula = $"=HYPERLINK(\"{UserContext.Url}workspace/0/item/{model.Plan.Id}\", \"{model.Plan.IssueKey}\")";
            ws.Cells[0, 0].Style.Font.Weight = ExcelFont.BoldWeight;
            ws.Cells[0, 0].Style.Font.UnderlineStyle = UnderlineStyle.Single;
            ws.Cells[0, 0].Style.Font.Color = System.Drawing.Color.Blue;

            ws.Cells[0, 1].Value = model.Plan.Title;
            ws.Cells[0, 2].Value = HtmlHelper.ConvertHtmlToText2(model.Plan.Description);

            // HasPassed is nullable: true counts as passed, false as failed and null as pending,
            // so the three counts add up to model.Runs.Count.
            var pass = model.Runs.FindAll(r => r.Run.Entity.HasPassed == true).Count;
            var skip = model.Runs.FindAll(r => r.Run.Entity.HasPassed == null).Count;
            var fail = model.Runs.FindAll(r => r.Run.Entity.HasPassed == false).Count;

            ws.Cells[3, 0].Value = "Total Runs:";
            ws.Cells[3, 0].Style.Font.Weight = ExcelFont.BoldWeight;
            ws.Cells[3, 1].Value = model.Runs.Count;

            ws.Cells[4, 0].Value = GetResource(ResourceKeys.Pending, Resourcing.DevExpress);
            ws.Cells[4, 0].Style.FillPattern.SetSolid(System.Drawing.Color.DarkGray);
            ws.Cells[4, 0].Style.Font.Color = System.Drawing.Color.White;
            ws.Cells[4, 1].Value = skip;
            ws.Cells[4, 1].Style.FillPattern.SetSolid(System.Drawing.Color.DarkGray);
            ws.Cells[4, 1].Style.Font.Color = System.Drawing.Color.White;

            ws.Cells[5, 0].Value = GetResource(ResourceKeys.Passed, Resourcing.DevExpress);
            ws.Cells[5, 0].Style.FillPattern.SetSolid(System.Drawing.Color.DarkGreen);
            ws.Cells[5, 0].Style.Font.Color = System.Drawing.Color.White;
            ws.Cells[5, 1].Value = pass;
            ws.Cells[5, 1].Style.FillPattern.SetSolid(System.Drawing.Color.DarkGreen);
            ws.Cells[5, 1].Style.Font.Color = System.Drawing.Color.White;

            ws.Cells[6, 0].Value = GetResource(ResourceKeys.Failed, Resourcing.DevExpress);
            ws.Cells[6, 0].Style.FillPattern.SetSolid(System.Drawing.Color.DarkRed);
            ws.Cells[6, 0].Style.Font.Color = System.Drawing.Color.White;
            ws.Cells[6, 1].Value = fail;
            ws.Cells[6, 1].Style.FillPattern.SetSolid(System.Drawing.Color.DarkRed);
            ws.Cells[6, 1].Style.Font.Color = System.Drawing.Color.White;

            ws.Columns[0].AutoFit();
            ws.Columns[1].AutoFit();
            ws.Columns[2].AutoFit();

            // Records worksheet names already used so that two runs whose truncated summaries
            // match can be given distinct sheet names.
            var titles = new Dictionary<string, string>();

            foreach (var run in model.Runs)
            {
                var result = GetResource(ResourceKeys.Pending);
                var color = System.Drawing.Color.DarkGray;

                // A run is Failed if any step of any case failed, and Passed only if every step
                // has a value and passed; otherwise it is Pending. For example, steps true and
                // null give Pending. A run with no steps counts as Passed because All is true on
                // an empty sequence.
                if (run.Cases.SelectMany(c => c.RunSteps).Any(s => s.HasPassed.HasValue && s.HasPassed == false))
                {
                    result = GetResource(ResourceKeys.Failed);
                    color = System.Drawing.Color.DarkRed;
                }
                else if (run.Cases.SelectMany(c => c.RunSteps).All(s => s.HasPassed.HasValue && s.HasPassed.Value))
                {
                    result = GetResource(ResourceKeys.Passed);
                    color = System.Drawing.Color.DarkGreen;
                }

                // The sheet name is the summary cut by ToMax(25) and then passed through
                // SafeWorksheetName. On a clash, the run id goes in front of the summary before
                // cutting, e.g. id 42 gives "Run - 42 ...". If a clash remains after that,
                // Dictionary.Add throws.
                var title = ExcelHelper.SafeWorksheetName("Run - " + run.Run.Entity.Summary.ToMax(25));

                if (titles.ContainsKey(title))
                {
                    title = ExcelHelper.SafeWorksheetName("Run - " + (run.Run.Entity.Id + " " + run.Run.Entity.Summary).ToMax(25));
                }

                titles.Add(title, title);

                ws = file.Worksheets.Add(title);

                // Row 0 of each run sheet holds the status cell, the run link, the revised date
                // and the creator.
                ws.Cells[0, 0].Value = result;
                ws.Cells[0, 0].Style.FillPattern.SetSolid(color);
                ws.Cells[0, 0].Style.Font.Color = System.Drawing.Color.White;
                ws.Cells[0, 0].Style.Font.Weight = ExcelFont.BoldWeight;

                // The link opens the plan page with source planId-runId and id=0, which GetModel
                // reads back as the selected run. Double quotes in the summary are doubled because
                // Excel formula string literals escape a quote that way.
                ws.Cells[0, 1].Formula = $"=HYPERLINK(\"{UserContext.Url}workspace/0/item/{model.Plan.Id}?source={model.Plan.Id}-{run.Run.Entity.Id}&id=0\", \"{(run.Run.Entity.Summary ?? string.Empty).Replace("\"", "\"\"")}\")";
                ws.Cells[0, 1].Style.Font.UnderlineStyle = UnderlineStyle.Single;
                ws.Cells[0, 1].Style.Font.Color = System.Drawing.Color.Blue;
                ws.Cells[0, 1].Style.Font.Weight = ExcelFont.BoldWeight;
                ws.Columns[1].Width = 10240;

                ws.Cells[0, 2].Value = run.Run.Entity.Revised;
                ws.Cells[0, 1].Style.Font.Weight = ExcelFont.BoldWeight;
                ws.Columns[2].Width = 7680;

                ws.Cells[0, 3].Value = run.Run.CreatedBy;
                ws.Cells[0, 3].Style.Font.Weight = ExcelFont.BoldWeight;
                ws.Columns[3].Width = 7680;

                ws.Columns[4].Width = 7680;
                ws.Columns[6].Width = 7680;

                // Rows 1 and 2 stay blank; row tracks the next free row as sections are appended.
                var row = 3;

                // Items raised from this run are listed only when there are any: a heading, then
                // one linked row each with title, status and revised date, then a blank row.
                if (run.IssuesRaised.Issues.Any())
                {
                    ws.Cells[row, 1].Value = "Items Raised";
                    ws.Cells[row, 1].Style.Font.Weight = ExcelFont.BoldWeight;
                    row++;

                    foreach (var issue in run.IssuesRaised.Issues)
                    {
                        ws.Cells[row, 1].Formula = $"=HYPERLINK(\"{UserContext.Url}workspace/0/item/{issue.Id}\", \"{issue.IssueKey}\")";
                        ws.Cells[row, 1].Style.Font.UnderlineStyle = UnderlineStyle.Single;
                        ws.Cells[row, 1].Style.Font.Color = System.Drawing.Color.Blue;

                        ws.Cells[row, 2].Value = issue.Title;
                        ws.Cells[row, 3].Value = issue.Status;
                        ws.Cells[row, 4].Value = issue.Revised;

                        row++;
                    }

                    row++;
                }

                ws.Cells[row, 1].Value = "Test Cases";
                ws.Cells[row, 1].Style.Font.Weight = ExcelFont.BoldWeight;
                row++;

                // Each case gets a header row that applies the same Failed, Passed or Pending rule
                // to its own steps, then one row per step, then a blank row.
                foreach (var test in run.Cases)
                {
                    result = GetResource(ResourceKeys.Pending);
                    color = System.Drawing.Color.DarkGray;

                    if (test.RunSteps.Any(s => s.HasPassed.HasValue && s.HasPassed.Value == false))
                    {
                        result = GetResource(ResourceKeys.Failed);
                        color = System.Drawing.Color.DarkRed;
                    }
                    else if (test.RunSteps.All(s => s.HasPassed.HasValue && s.HasPassed.Value))
                    {
                        result = GetResource(ResourceKeys.Passed);
                        color = System.Drawing.Color.DarkGreen;
                    }

                    ws.Cells[row, 1].Value = result;
                    ws.Cells[row, 1].Style.FillPattern.SetSolid(color);
                    ws.Cells[row, 1].Style.Font.Color = System.Drawing.Color.White;
                    ws.Cells[row, 1].Style.Font.Weight = ExcelFont.BoldWeight;

                    ws.Cells[row, 2].Formula = $"=HYPERLINK(\"{UserContext.Url}workspace/0/item/{test.Case.Id}\", \"{test.Case.IssueKey}\")";
                    ws.Cells[row, 2].Style.Font.UnderlineStyle = UnderlineStyle.Single;
                    ws.Cells[row, 2].Style.Font.Color = System.Drawing.Color.Blue;
                    ws.Cells[row, 2].Style.Font.Weight = ExcelFont.BoldWeight;

                    ws.Cells[row, 3].Value = test.Case.Title;
                    ws.Cells[row, 3].Style.Font.Weight = ExcelFont.BoldWeight;

                    // The three custom fields are looked up by name and written only when present.
                    // Test Type uses the formatted value; the other two use the raw stored data.
                    if (test.Case.CustomFields["Test Type"] != null)
                    {
                        ws.Cells[row, 4].Value = HtmlHelper.ConvertHtmlToText2(test.Case.CustomFields["Test Type"].FormattedData);
                    }

                    ws.Cells[row, 5].Value = HtmlHelper.ConvertHtmlToText2(test.Case.Description);

                    if (test.Case.CustomFields["Preconditions"] != null)
                    {
                        ws.Cells[row, 6].Value = HtmlHelper.ConvertHtmlToText2(test.Case.CustomFields["Preconditions"].Entity.Data);
                    }

                    if (test.Case.CustomFields["Expected Results"] != null)
                    {
                        ws.Cells[row, 7].Value = HtmlHelper.ConvertHtmlToText2(test.Case.CustomFields["Expected Results"].Entity.Data);
                    }

                    row++;

                    foreach (var item in test.RunSteps)
                    {
                        result = GetResource(ResourceKeys.Pending);
                        color = System.Drawing.Color.DarkGray;

                        // A step's status comes straight from HasPassed, and null stays Pending.
                        if (item.HasPassed == true)
                        {
                            result = GetResource(ResourceKeys.Passed);
                            color = System.Drawing.Color.DarkGreen;
                        }
                        else if (item.HasPassed == false)
                        {
                            result = GetResource(ResourceKeys.Failed);
                            color = System.Drawing.Color.DarkRed;
                        }

                        ws.Cells[row, 1].Value = item.StepOrder;
                        ws.Cells[row, 2].Value = item.Description;
                        ws.Cells[row, 3].Value = item.ExpectedResult;
                        ws.Cells[row, 4].Value = item.ActualResult;

                        ws.Cells[row, 5].Value = result;
                        ws.Cells[row, 5].Style.FillPattern.SetSolid(color);
                        ws.Cells[row, 5].Style.Font.Color = System.Drawing.Color.White;

                        ws.Cells[row, 6].Value = item.TestDate;

                        row++;
                    }

                    row++;
                }

                // Every column up to the last used one is auto-fitted. Any column wider than 35000
                // after fitting, about 136 characters, is set to 35000.
                var max = ws.CalculateMaxUsedColumns();

                for (var i = 0; i < max; i++)
                {
                    ws.Columns[i].AutoFit();
                    var width = ws.Columns[i].Width;

                    if (width > 35000)
                    {
                        ws.Columns[i].Width = 35000;
                    }
                    else
                    {
                        ws.Columns[i].AutoFit();
                    }
                }
            }

            // The workbook is saved into one stream and copied into another. The bytes of the
            // second are returned with the name runhistory.xlsx.
            using (var memoryStream = new MemoryStream())
            {
                using (var output = new MemoryStream())
                {
                    file.SaveXlsx(output);
                    output.WriteTo(memoryStream);
                }

                return File(memoryStream.ToArray(), "application/vnd.openxmlformats", "runhistory.xlsx");
            }
        }

        /// <summary>
        /// Builds the history for a plan. With html true, step description, actual and expected
        /// texts are HTML-encoded and their line breaks converted for display; with false they stay
        /// as stored.
        /// </summary>
        private HistoryInfo GetModel(int planId, bool html = true)
        {
            var model = new HistoryInfo();

            model.Id = planId;

            model.Plan = IssueManager.Get(planId);

            model.Runs = new List<HistoryRunInfo>();

            model.HistorySelected = new HistorySelected();


            var itemId = 0;

            var hasPath = false;
            // The referring URL carries a selection when it contains "source", as in links like
            // "...?source=12-34&id=0" written by the export.
            var previousPath = Request.UrlReferrer;
            if (previousPath != null)
            {
                hasPath = previousPath.ToString().Contains("source");
            }

            if (hasPath)
            {
                // Takes the text from just after "source=" up to two characters before the first
                // "id" in the URL. For "...?source=12-34&id=0", the end is the "4" before "&id",
                // giving "12-34". Splitting on "-" then puts the run id in the second token.
                var tempString = previousPath.ToString().Substring(previousPath.ToString().IndexOf("source=") + 7,
                    (previousPath.ToString().IndexOf("id") - 2) - (previousPath.ToString().IndexOf("source=") + 7) + 1);

                var tempTokens = tempString.Split('-');


                // Four or more tokens, such as 12-34-56-7, give run, case and step ids, and the
                // item id is read three characters past "id".
                if (tempTokens.Length >= 4)
                {
                    itemId = previousPath.ToString().Substring(previousPath.ToString().IndexOf("id") + 3).ToInt();
                    var run = tempTokens[1];
                    var testCase = tempTokens[2];
                    var step = tempTokens[3];

                    model.HistorySelected = new HistorySelected { SelectedRun = run.ToInt(), SelectedCase = testCase.ToInt(), SelectedStep = step.ToInt(), SelectedIssue = itemId };
                }
                else
                {
                    // With fewer tokens only the run id is taken, and the item id is read from two
                    // characters past "id".
                    var run = tempTokens[1];

                    itemId = previousPath.ToString().Substring(previousPath.ToString().IndexOf("id") + 2).ToInt();

                    model.HistorySelected = new HistorySelected { SelectedRun = run.ToInt(), SelectedIssue = itemId };
                }
            }

            var first = true;
            var runs = TestingManager.PlanRunGetAll(planId);

            // All items raised from runs of this plan are fetched once with the originator pattern
            // planId|% and later split per run and per case by prefix.
            IssuesFilter filter = new IssuesFilter();
            filter.Source = $"{planId}|%";
            filter.SourceType = IssueOriginatorType.Run;

            var allIssues = IssueManager.GetFiltered(filter);

            // Runs are walked newest first, and First is true only for the first run in that
            // order; firstTestCase marks the first case of each run the same way.
            foreach (var run in runs.OrderByDescending(r => r.Entity.Created))
            {
                var runId = run.Entity.Id;

                var cases = TestingManager.RunCaseGetAll(runId);

                var summarySteps = TestingManager.RunStepGetAll(runId);

                if (html)
                {
                    foreach (var item in summarySteps)
                    {
                        item.Description = HtmlHelper.ConvertTextToHtmlNewLine(HttpUtility.HtmlEncode(item.Description));
                        item.ActualResult = HtmlHelper.ConvertTextToHtmlNewLine(HttpUtility.HtmlEncode(item.ActualResult));
                        item.ExpectedResult = HtmlHelper.ConvertTextToHtmlNewLine(HttpUtility.HtmlEncode(item.ExpectedResult));
                    }
                }

                // Run-level issues are those whose originator data starts with planId|runId|.
                // Case-level issues below are a subset of these, starting with
                // planId|runId|caseId|. Both levels share the model's selection.
                var runModel = new HistoryRunInfo
                {
                    Id = runId,
                    Run = run,
                    Cases = new List<HistoryCaseInfo>(),
                    First = first,
                    IssuesRaised = new HistoryIssuesRaised(allIssues.Where(i => i.OriginatorData.StartsWith($"{planId}|{runId}|")), model.HistorySelected),
                    HistorySelected = model.HistorySelected
                };

                var firstTestCase = true;

                foreach (var testCase in cases)
                {
                    // Null entries from RunCaseGetAll are skipped and do not use up the first-case
                    // flag.
                    if (testCase == null)
                    {
                        continue;
                    }

                    var caseId = testCase.Entity.Id;

                    // Steps are fetched once per run and filtered here by TestCaseId, so each case
                    // keeps only its own steps.
                    var caseModel = new HistoryCaseInfo
                    {
                        Id = testCase.Id,
                        Case = testCase,
                        RunSteps = summarySteps.FindAll(x => x.TestCaseId == caseId),
                        First = firstTestCase,
                        IssuesRaised = new HistoryIssuesRaised(runModel.IssuesRaised.Issues.Where(i => i.OriginatorData.StartsWith($"{planId}|{runId}|{caseId}|")), model.HistorySelected),
                        HistorySelected = model.HistorySelected
                    };

                    runModel.Cases.Add(caseModel);

                    firstTestCase = false;
                }

                model.Runs.Add(runModel);

                first = false;
            }

            return model;
        }

    }
}
