/*
 * Runs the Testing app in an in-process AppHost and checks each job through its controller routes,
 * its JSON, its widget models and the rows left in the TestStore. The constructor loads the host
 * data and then the testing data into a new host, and xUnit creates a new instance for each test,
 * so no test sees another's changes. Form posts go through Call, which turns "name=value" strings
 * into a POST; Action parses a ContentResult's JSON, Player takes a runner's markup from it, and
 * Model unwraps a widget's model. NewRun starts a run on plan 5 and returns its id, and ReadXlsx
 * turns an exported workbook into text cells.
 */
namespace Gemini.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web.Mvc;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Spreadsheet;
    using GeminiHostExample;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Solvalix.Gemini.Commons.Dto;
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Commons.Meta;
    using Solvalix.Gemini.Extensibility.Apps;
    using Solvalix.Gemini.Infrastructure;
    using Solvalix.Gemini.Testing;
    using Xunit;

    /// <summary>
    /// The Testing app's jobs through its controllers and routes, on the example host's data
    /// (TestingData): plan WEB-5 with cases WEB-6 (steps 1, 2; tests WEB-1), WEB-7 (step 3; tests
    /// WEB-2) and WEB-8 (no steps).
    /// </summary>
    public class TestingTests
    {
        /// <summary>
        /// Route prefix for the app's action routes such as "step/add" or "runner/pass". Widget
        /// calls such as "show", "caption" and "configuration" go to Call without it.
        /// </summary>
        private const string Page = "apps/solvalix/testing/";

        /// <summary>
        /// Each test gets its own host, so the ids the tests rely on (plan 5, cases 6 to 8, steps 1
        /// to 3) start out the same every time.
        /// </summary>
        private readonly AppHost m_Host = new AppHost("http://localhost/gemini/");

        public TestingTests()
        {
            // The host data goes in first, and the testing data is then loaded onto that same
            // host.
            HostData.Load(m_Host.Context);
            TestingData.Load(m_Host);
        }

        private TestStore Tests
        {
            get { return m_Host.Context.Tests; }
        }

        private object Call(Type app, string url, IList<HostPostedFile> files, params string[] form)
        {
            var values = new NameValueCollection();
            foreach (var pair in form.Select(f => f.Split(new[] { '=' }, 2)))
            {
                values.Add(pair[0], pair[1]);
            }

            return m_Host.Call(app, url, values, "POST", files);
        }

        private object Call(Type app, string url, params string[] form)
        {
            return Call(app, url, null, form);
        }

        /// <summary>
        /// The result must be a ContentResult, or the cast throws. The tests read the parsed
        /// "Success" and "Result" keys from it.
        /// </summary>
        private JObject Action(string url, params string[] form)
        {
            return JObject.Parse(((ContentResult)Call(typeof(TestingController), Page + url, form)).Content);
        }

        /// <summary>
        /// A runner call's player markup.
        /// </summary>
        private string Player(string url, params string[] form)
        {
            // "Result" must be an object that holds "markup". Runner steps that answer with the
            // plain string "refresh" are read through Action instead.
            return (string)Action(url, form)["Result"]["markup"];
        }

        private static T Model<T>(object result)
        {
            // Throws if the call gave no WidgetResult or its model is not a T.
            return (T)((WidgetResult)result).Markup.Model;
        }

        private int NewRun(string name)
        {
            // The player markup from starting the run is thrown away. Only the stored run matters
            // here.
            Action("runner/run", "planId=5", "newname=" + name);

            // The new run is taken to be the plan's last run, so this depends on GetPlanRuns
            // listing runs in the order they were created.
            return Tests.GetPlanRuns(5).Last().Id;
        }

        [Fact]
        public void ConfigurationOffersTemplatesAndCreateSentryAddsTypesFieldsAndScreens()
        {
            // The option texts of the template lists that the configuration widget offers.
            var model = Model<CreateSentryModel>(Call(typeof(TestingController), "configuration"));
            Assert.Equal(new[] { "Select", "Service desk" }, model.Templates.Select(t => t.Text));
            Assert.Equal(new[] { "None", "Software" }, model.ScreenTemplates.Select(t => t.Text));

            // Posts template 2 with no screen copy and asks for both custom fields to be created.
            Assert.True((bool)Action("createsentry/create", "Template=2", "CopyScreen=0", "PreconditionsCreate=true", "RunStatusCreate=true")["Success"]);

            // The two fields come back in the order Preconditions, then Run Status, so fields[0]
            // is Preconditions and fields[1] is Run Status below.
            var fields = m_Host.Context.CustomFields.GetAll().FindAll(f => f.TemplateId == 2);
            Assert.Equal(new[] { "Preconditions", "Run Status" }, fields.Select(f => f.Name));
            // Only the types with a Tag are the ones the create step added. Plan comes first and
            // case second, so types[0] is the plan type.
            var types = m_Host.Context.Meta.TypeGet().FindAll(t => t.TemplateId == 2 && t.Tag != null);
            Assert.Equal(new[] { "PLAN:Test Plan", "CASE:Test Case" }, types.Select(t => t.Tag + ":" + t.Label));
            // Run Status goes on the plan type's view screen and Preconditions on the case type's
            // create screen. Both are matched by the field id as a string.
            Assert.Contains(types[0].Screen.View, f => f.Type == ScreenField.FieldType.CustomField && f.Id == fields[1].Id.ToString());
            Assert.Contains(types[1].Screen.Create, f => f.Type == ScreenField.FieldType.CustomField && f.Id == fields[0].Id.ToString());
        }

        [Fact]
        public void CaseStepsWidgetShowsStepsAndImportFieldsAddThem()
        {
            Assert.Equal("Test Steps", ((WidgetResult)Call(typeof(TestingController), "caption", "issue=6")).Markup.Html);
            // Case 6 holds steps 1 and 2.
            var steps = Model<StepInfo>(Call(typeof(TestingController), "show", "issue=6"));
            Assert.Equal(6, steps.Info.CaseId);
            Assert.Equal(new[] { "Open the login page", "Log in with 65 characters" }, steps.Steps.Select(s => s.Description));

            var controller = m_Host.Create<TestingController>(new NameValueCollection());
            // The import offers two fields, a step and its expected result.
            Assert.Equal(new[] { "TestCaseStep", "TestCaseExpectResult" }, controller.GetImportFields().Select(f => f.Id));
            // These values hold no '=', so a plain Split is enough here. The list has empty pairs,
            // a script tag, a field that is not a step, and a step with no expected result.
            var pairs = new[] { "TestCaseStep=", "TestCaseExpectResult=", "TestCaseStep=Pay <script>x()</script>by card", "Title=Not a step", "TestCaseExpectResult=Paid", "TestCaseStep=Print" }
                .Select(p => p.Split('=')).Select(p => new Pair<string, string>(p[0], p[1])).ToList();

            Assert.True(m_Host.ImportFields(typeof(TestingController), 8, pairs));
            // Case 8 started with no steps. The empty pairs and the Title are dropped and the
            // script tag is stripped. "Paid" joins the step before it, and "Print" gets an empty
            // expected result, so the orders are 1 and 2.
            Assert.Equal(new[] { "1 Pay by card/Paid", "2 Print/" }, Tests.GetTestCaseSteps(8).Select(s => $"{s.StepOrder} {s.Description}/{s.ExpectedResult}"));
        }

        [Fact]
        public void StepsAreAddedSavedReadReorderedAndDeleted()
        {
            // The answer is the rendered step row. A first step on a case gets order 1.
            Assert.Contains("<td>1</td><td>Click pay</td><td>Receipt</td>", (string)Action("step/add", "caseId=8", "title=Click pay", "expected=Receipt")["Result"]);
            var id = Tests.GetTestCaseSteps(8).Single().Id;

            // A saved value comes back HTML-encoded, with newlines turned into <br />, while
            // propertyget below returns the stored text.
            Assert.Equal("Line 1<br />&lt;b&gt;", ((ContentResult)Call(typeof(TestingController), Page + "step/propertysave", "property=step", $"id={id}", "value=Line 1\n<b>")).Content);
            Assert.Equal("Receipt", ((ContentResult)Call(typeof(TestingController), Page + "step/propertyget", "property=expected", $"id={id}")).Content);
            // The add call's form name "title" is no property here; only names such as "step" and
            // "expected" are read.
            Assert.Equal("Unknown field", Assert.Throws<Exception>(() => Call(typeof(TestingController), Page + "step/propertyget", "property=title", $"id={id}")).Message);

            // "ordered" lists step ids in their new order, so step 2 gets order 1 and step 1 gets
            // order 2. The list that follows comes back sorted by that order.
            Action("step/reorder", "caseId=6", "ordered=[2,1]");
            Assert.Equal(new[] { "2:1", "1:2" }, Tests.GetTestCaseSteps(6).Select(s => $"{s.Id}:{s.StepOrder}"));
            Action("step/delete", "caseId=6", "stepId=2");
            Assert.Equal(new[] { 1 }, Tests.GetTestCaseSteps(6).Select(s => s.Id));
        }

        [Fact]
        public void ItemsAreFoundLinkedAndUnlinked()
        {
            // Open items of other types than plan and case, not yet tested by the case.
            Assert.Equal(new[] { "WEB-2", "OPS-4" }, Action("item/find", "caseId=6", "term=o")["Result"].Select(i => (string)i["data"]));
            // Linking answers with markup that shows the item's key and title.
            Assert.Contains("OPS-4 Disk alert on db01", (string)Action("item/link", "caseId=6", "issueKey=OPS-4")["Result"]);
            // Unlinking works by issue id, where linking works by key. It removes WEB-1 (id 1) and
            // leaves only OPS-4 (id 4).
            Action("item/unlink", "caseId=6", "issueId=1");

            Assert.Equal(new[] { 4 }, Tests.TestCaseTestIssueGetAll().Where(l => l.TestCaseId == 6).Select(l => l.IssueId));
        }

        [Fact]
        public void CasesAreFoundLinkedToThePlanEndAndUnlinked()
        {
            // Issue 9 in project 1 is created so it can be offered as a case for the plan.
            m_Host.Context.Issues.Create(new Issue() { Id = 9, ProjectId = 1, TypeId = 3, Title = "Search finds items" });
            // Candidates are shown as checkboxes whose value is the issue id. Case 6 is already on
            // the plan and is left out.
            var found = (string)Action("case/find", "planId=5", "match=s")["Result"]["markup"];
            Assert.Contains("value=\"9\" /> WEB-9 Search finds items", found);
            Assert.DoesNotContain("WEB-6", found);

            // A case that is linked is appended after the plan's cases 1 to 3, so it gets order 4.
            Action("case/link", "planId=5", "data[]=9");
            Assert.Equal(new[] { "6:1", "7:2", "8:3", "9:4" }, Tests.GetTestPlanTestCaseMappings(5).Select(m => $"{m.TestCaseId}:{m.TestCaseOrder}"));

            // Both unlink routes remove the mapping. "unlink" answers with the plan's case list
            // and "unlinkplan" with the case's plan list.
            Assert.Contains("class=\"testing-cases\" data-plan=\"5\"", (string)Action("case/unlink", "planId=5", "caseId=7")["Result"]);
            Assert.Contains("class=\"testing-plans\" data-case=\"8\"", (string)Action("case/unlinkplan", "planId=5", "caseId=8")["Result"]);
            Assert.Equal(new[] { 6, 9 }, Tests.GetTestPlanTestCaseMappings(5).Select(m => m.TestCaseId));
        }

        [Fact]
        public void RunPlaysTheStepsAndTakesItsResultFromThem()
        {
            // Starting a run with a new name creates it. Case 8 has no steps, so the run holds
            // only cases 6 and 7 and steps 1 to 3, with step 1 current and unplayed (state 0).
            var markup = Player("runner/run", "planId=5", "newname=Nightly");
            var run = Tests.GetPlanRuns(5).Single();
            Assert.Equal(new[] { "6:1", "7:2" }, run.Cases.Select(c => $"{c.TestCaseId}:{c.Order}"));
            Assert.Equal(new[] { 1, 2, 3 }, run.Steps.Select(s => s.StepId));
            Assert.Contains("data-step=\"1\" data-state=\"0\" class=\"current\"", markup);

            // Passing a step makes the next one current.
            Assert.Contains("data-step=\"2\" data-state=\"0\" class=\"current\"", Player("runner/pass", "planId=5", $"runId={run.Id}", "stepId=1", "actual=Shown"));
            // Passing step 2, the last step of case 6, moves the player on to case 7.
            Assert.Contains("data-case=\"7\"", Player("runner/pass", "planId=5", $"runId={run.Id}", "stepId=2", "actual=Opens"));
            // Failing step 3, the run's last step, ends the run. The answer is "refresh" instead
            // of markup, and one failed step fails the run.
            Assert.Equal("refresh", (string)Action("runner/fail", "planId=5", $"runId={run.Id}", "stepId=3", "actual=Full price")["Result"]);
            Assert.False(Tests.TestRunGet(run.Id).HasPassed);

            // The plan's cases show each one's result in its last run.
            Assert.Equal(new bool?[] { true, false, null }, Model<CaseInfo>(Call(typeof(TestCasesController), "show", "issue=5")).Cases.Select(c => c.HasPassed));

            // A second run in which every step passes.
            var retest = NewRun("Retest");
            Action("runner/pass", "planId=5", $"runId={retest}", "stepId=1", "actual=ok");
            Action("runner/pass", "planId=5", $"runId={retest}", "stepId=2", "actual=ok");
            Assert.Equal("refresh", (string)Action("runner/pass", "planId=5", $"runId={retest}", "stepId=3", "actual=ok")["Result"]);
            Assert.True(Tests.TestRunGet(retest).HasPassed);
            // Case 7 now reads as passed, because only its last run in plan 5 counts.
            Assert.True(Tests.GetCaseLastRunStatus(7, 5));

            // The plan's Run Status: pending, passed and failed runs, the last (passed) one marked.
            var status = m_Host.Context.CustomFields.GetData(5).Single().Data;
            // The counts are pulled from the numeric table cells of the stored field. With 0
            // pending, 1 passed and 1 failed, both runs have finished.
            Assert.Equal(new[] { "0", "1", "1" }, Regex.Matches(status, @">(\d+)</td>").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Contains("DarkGreen !important; color:Yellow", status);

            // A run plays on after one of its cases is deleted.
            var third = NewRun("Third");
            // Case 7 is deleted while run "Third" is still open.
            m_Host.DeleteIssue(7);
            // Step 1 still moves on to step 2, and step 3, which belonged to the deleted case,
            // still ends the run.
            Assert.Contains("data-step=\"2\" data-state=\"0\" class=\"current\"", Player("runner/pass", "planId=5", $"runId={third}", "stepId=1", "actual=ok"));
            Action("runner/pass", "planId=5", $"runId={third}", "stepId=2", "actual=ok");
            Assert.Equal("refresh", (string)Action("runner/pass", "planId=5", $"runId={third}", "stepId=3", "actual=ok")["Result"]);
        }

        [Fact]
        public void RunStepFailsResetsAndTheRunFailsOrIsCancelled()
        {
            var run = NewRun("Smoke");
            // A failed step is shown with state 2 and no longer current, and it is stored as not
            // passed.
            Assert.Contains("data-step=\"1\" data-state=\"2\"", Player("runner/fail", "planId=5", $"runId={run}", "stepId=1", "actual=Refused"));
            Assert.False(Tests.GetTestRunStep(run, 1).HasPassed);

            // Resetting case 6 makes step 1 current again.
            Assert.Contains("data-step=\"1\" data-state=\"0\" class=\"current\"", Player("runner/reset", $"runId={run}", "caseId=6", "stepId=1", "planId=5"));
            // After a reset, each of case 6's steps has an empty passed flag, test date and actual
            // result, which is why each one formats as "::".
            Assert.Equal(new[] { "::", "::" }, Tests.GetTestRunSteps(run).Where(s => s.TestCaseId == 6).Select(s => $"{s.HasPassed}:{s.TestDate}:{s.ActualResult}"));

            // Saving a failure shows the player again: unlicensed here.
            var unlicensed = m_Host.Create<TestGeminiPlayerController>(new NameValueCollection()).UnlicensedMessage;
            Assert.Equal(unlicensed, (string)Action("runner/failsave", "planId=5", $"runId={run}", "stepId=1", "issueid=5")["Result"]);

            Player("runner/fail", "planId=5", $"runId={run}", "stepId=2", "actual=Slow");
            // Failing the whole run with a description ends it as failed and stores that
            // description.
            Assert.Equal("refresh", (string)Action("runner/failrun", "planId=5", $"runId={run}", "caseId=6", "stepId=1", "description=Blocked")["Result"]);
            Assert.Equal("False Blocked", $"{Tests.TestRunGet(run).HasPassed} {Tests.TestRunGet(run).Description}");

            // Playing the failed run again plays a copy of it that keeps its results.
            Player("runner/run", "planId=5", $"pendingRun={run}", "cloneRun=true");
            // The copy gets a new id and is the plan's last run.
            var again = Tests.GetPlanRuns(5).Last();
            Assert.NotEqual(run, again.Id);
            // The copy keeps each step's result. Step 1 is empty because it was reset, step 2
            // still failed, and step 3 was never played.
            Assert.Equal(new bool?[] { null, false, null }, again.Steps.Select(s => s.HasPassed));

            // The copy stays a replay while another run starts: its last step ends it.
            NewRun("Other");
            // A new run has started since, yet the copy's step 3 still ends the copy.
            Assert.Equal("refresh", (string)Action("runner/pass", "planId=5", $"runId={again.Id}", "stepId=3", "actual=ok")["Result"]);

            // In a replay with every step played, failing the last step of the first case plays on.
            var full = NewRun("Full");
            // Fails steps 1 to 3 so that every step of "Full" has been played before it is copied.
            for (var step = 1; step <= 3; step++)
            {
                Action("runner/fail", "planId=5", $"runId={full}", $"stepId={step}", "actual=No");
            }
            Player("runner/run", "planId=5", $"pendingRun={full}", "cloneRun=true");
            // Failing step 2 in the copy answers with the player again and not "refresh", even
            // though every step already has a result.
            Assert.Contains("class=\"testing-player\"", Player("runner/fail", "planId=5", $"runId={Tests.GetPlanRuns(5).Last().Id}", "stepId=2", "actual=No"));

            // Cancelling removes the run and all its steps.
            Assert.True((bool)Action("runner/cancel", "planId=5", $"runId={run}")["Success"]);
            Assert.Null(Tests.TestRunGet(run));
            Assert.Empty(Tests.GetTestRunSteps(run));
        }

        [Fact]
        public void RunStepFilesAreUploadedDownloadedAndDeleted()
        {
            var run = NewRun("Files");
            // A single in-memory text file, posted below as the upload.
            var files = new List<HostPostedFile>() { new HostPostedFile("screen.txt", "text/plain", Encoding.UTF8.GetBytes("shot")) };
            // The upload is tied to a run's step by form values and answers as text/html. Its JSON
            // holds no '<' and names the file in "attachments".
            var upload = (ContentResult)Call(typeof(TestingController), Page + "runner/uploadfile", files, $"runId={run}", "stepId=2");
            Assert.Equal("text/html", upload.ContentType);
            Assert.DoesNotContain("<", upload.Content);
            Assert.Contains("screen.txt", (string)JObject.Parse(upload.Content)["attachments"]);

            var file = Tests.GetTestRunStepAttachments(run, 2, false).Single();
            // The download is found by attachment id and gives back the name, type and bytes that
            // were uploaded.
            var download = (FileContentResult)Call(typeof(TestingController), Page + "runner/download/" + file.Id);
            Assert.Equal("screen.txt text/plain shot", $"{download.FileDownloadName} {download.ContentType} {Encoding.UTF8.GetString(download.FileContents)}");

            Assert.Equal("OK", ((ContentResult)Call(typeof(TestingController), Page + "runner/deletefile/" + file.Id)).Content);
            Assert.Empty(Tests.GetTestRunAttachments(run, false));
            // A download id that is not a number is refused with an ArgumentException.
            Assert.Throws<ArgumentException>(() => Call(typeof(TestingController), Page + "runner/download/x" + file.Id));
        }

        [Fact]
        public void WidgetsListCasesPlansItemsAndThePlayerNeedsALicence()
        {
            // The plan's case list has one caption button, and its script links the chosen case to
            // plan 5.
            Assert.Contains("linkCaseToPlan(id, 5)", ((WidgetResult)Call(typeof(TestCasesController), "caption", "issue=5")).Buttons.Single().Script);
            Assert.Equal(new[] { 6, 7, 8 }, Model<CaseInfo>(Call(typeof(TestCasesController), "show", "issue=5")).Cases.Select(c => c.Id));

            // A case's plans; for an item that is no case, the plans of the cases testing it.
            Assert.Equal(new[] { 5 }, Model<PlanInfo>(Call(typeof(TestPlansController), "show", "issue=6")).Plans.Select(p => p.Item.Id));
            // Issue 1 is no case, but case 6 tests it, so its plans come from case 6.
            Assert.Equal(new[] { 5 }, Model<PlanInfo>(Call(typeof(TestPlansController), "show", "issue=1")).Plans.Select(p => p.Item.Id));
            Assert.Empty(Model<PlanInfo>(Call(typeof(TestPlansController), "show", "issue=3")).Plans);

            // Case 7 now tests WEB-1 as well as WEB-2.
            Tests.TestCaseTestIssueCreate(new TestCaseTestIssue() { TestCaseId = 7, IssueId = 1 });
            // The plan's items list WEB-1 only once, even though both cases test it.
            Assert.Equal(new[] { "WEB-1", "WEB-2" }, Model<PlanInfo>(Call(typeof(TestPlanItemsController), "show", "issue=5")).Items.Select(i => i.IssueKey));
            Assert.Equal(new[] { "WEB-1" }, Model<IssuesInfo>(Call(typeof(TestingLinkToItemWidget), "show", "issue=6")).Issues.Select(i => i.IssueKey));
            Assert.Equal(new[] { 6, 7 }, Model<CaseInfo>(Call(typeof(TestingItemInCaseController), "show", "issue=1")).Cases.Select(c => c.Id));

            // Without a licence the player widget has no view and shows only the message text.
            var player = ((WidgetResult)Call(typeof(TestGeminiPlayerController), "show", "issue=5")).Markup;
            Assert.Null(player.ViewPath);
            Assert.Equal(m_Host.Create<TestGeminiPlayerController>(new NameValueCollection()).UnlicensedMessage, player.Html);
        }

        [Fact]
        public void CopiedCasesAndPlansTakeTheirTestDataAndDeletedOnesDropIt()
        {
            m_Host.Create<TestPlanItemsController>(new NameValueCollection());
            // A copy of case 6 keeps its steps and their orders, its tested item and its place in
            // plan 5.
            var copy = m_Host.CopyIssue(6).Id;
            Assert.Equal(new[] { "1 Open the login page", "2 Log in with 65 characters" }, Tests.GetTestCaseSteps(copy).Select(s => $"{s.StepOrder} {s.Description}"));
            Assert.Contains(Tests.GetCasesContainingIssue(1), l => l.TestCaseId == copy);
            Assert.Contains(Tests.GetTestPlanTestCaseMappings(5), m => m.TestCaseId == copy);

            var plan = m_Host.CopyIssue(5).Id;
            // A copy of plan 5 maps the same four cases. They are sorted by id here, so their
            // order does not matter.
            Assert.Equal(new[] { 6, 7, 8, copy }, Tests.GetTestPlanTestCaseMappings(plan).Select(m => m.TestCaseId).OrderBy(i => i));

            // Deleting case 6 drops its steps and its item links.
            m_Host.DeleteIssue(6);
            Assert.Empty(Tests.GetTestCaseSteps(6));
            Assert.DoesNotContain(Tests.GetCasesContainingIssue(1), l => l.TestCaseId == 6);
            // Deleting plan 5 drops only its own mappings. The copied plan loses case 6, which was
            // deleted above, and keeps 3 of its 4 cases.
            m_Host.DeleteIssue(5);
            Assert.Empty(Tests.GetTestPlanTestCaseMappings(5));
            Assert.Equal(3, Tests.GetTestPlanTestCaseMappings(plan).Count);
        }

        [Fact]
        public void ApiReadsAndWritesCasesStepsPlansAndRuns()
        {
            // Calls the API routes found in the assembly of TestingApiController. A result is
            // either the returned object or an HttpResponseMessage.
            Func<string, string, string, object> api = (method, url, body) => m_Host.CallApi(typeof(TestingApiController).Assembly, method, "api/testing/" + url, body);

            Assert.Equal(6, ((TestCase)api("GET", "case/get/6", null)).Id);
            Assert.Equal(new[] { "WEB-1" }, ((List<IssueDto>)api("GET", "case/gettestitems/6", null)).Select(i => i.IssueKey));
            // Case 8 tests no items, so this call answers NotFound and not an empty list.
            Assert.Equal(HttpStatusCode.NotFound, ((HttpResponseMessage)api("GET", "case/gettestitems/8", null)).StatusCode);
            Assert.Equal(2, ((List<TestCaseStep>)api("GET", "case/getsteps/6", null)).Count);

            // Creating a step sets CreatedBy to 1, and as the first step on case 8 it gets order
            // 1.
            var step = (TestCaseStep)api("POST", "case/createstep", "{\"TestCaseId\":8,\"Description\":\"Click\"}");
            Assert.Equal("1 1", $"{step.CreatedBy} {step.StepOrder}");
            step.ExpectedResult = "Done";
            api("POST", "case/updatestep", JsonConvert.SerializeObject(step));
            Assert.Equal("Done", ((TestCaseStep)api("GET", $"case/getstep/{step.Id}", null)).ExpectedResult);
            // Deleting a step only works with DELETE, and GET on that route throws.
            Assert.Throws<ArgumentException>(() => api("GET", $"case/deletestep/{step.Id}", null));
            api("DELETE", $"case/deletestep/{step.Id}", null);
            Assert.Equal(HttpStatusCode.NotFound, ((HttpResponseMessage)api("GET", $"case/getstep/{step.Id}", null)).StatusCode);

            // The plan comes back with its cases and their steps: 2, 1 and 0 for cases 6, 7 and 8.
            Assert.Equal(new[] { 2, 1, 0 }, ((TestPlan)api("GET", "plan/get/5", null)).TestCases.Select(c => c.Steps.Count));
            Assert.Equal(new[] { 6, 7, 8 }, ((List<TestCase>)api("GET", "plan/getcases/5", null)).Select(c => c.Id));

            // Creating a run through the API also stores one run step for each of the plan's 3
            // steps.
            var run = (TestRun)api("POST", "plan/createrun", "{\"TestPlanId\":5,\"ProjectId\":1,\"Summary\":\"API\"}");
            Assert.Equal("1 3", $"{run.CreatedBy} {Tests.GetTestRunSteps(run.Id).Count}");
            run.Steps.ForEach(s => s.HasPassed = true);
            // Two steps are posted as a batch and the third on its own, so every step ends up
            // passed.
            api("POST", "plan/updaterunsteps", JsonConvert.SerializeObject(run.Steps.Take(2)));
            api("POST", "plan/updaterunstep", JsonConvert.SerializeObject(run.Steps[2]));
            Assert.All(Tests.GetTestRunSteps(run.Id), s => Assert.True(s.HasPassed));
            run.HasPassed = true;
            // Posting the run again with its id updates that run and creates no new one.
            api("POST", "plan/createrun", JsonConvert.SerializeObject(run));
            Assert.True(Tests.TestRunGet(run.Id).HasPassed);
        }

        [Fact]
        public void HistoryListsRunsNewestFirstAndTheExportHoldsTheirRows()
        {
            var first = NewRun("Nightly");
            // The first run fails step 1 and is never finished. Its actual result holds a newline.
            Action("runner/fail", "planId=5", $"runId={first}", "stepId=1", "actual=Refused\nagain");
            var second = NewRun("Nightly");
            foreach (var step in new[] { 1, 2, 3 })
            {
                Action("runner/pass", "planId=5", $"runId={second}", $"stepId={step}", "actual=ok");
            }

            // Issue 9 was raised from the first run, at case 6 step 1, with the fields split by
            // '|'.
            m_Host.Context.Issues.Create(new Issue() { Id = 9, ProjectId = 1, TypeId = 1, Title = "Long passwords refused", OriginatorType = IssueOriginatorType.Run, OriginatorData = $"5|{first}|6|1|" });
            // The referrer's "source" and "id" give the run, case, step and issue that the history
            // selects, as the next lines check.
            m_Host.Referrer = new Uri($"http://localhost/gemini/workspace/0/item/5?source=5-{first}-6-1&id=9");
            var history = Model<HistoryInfo>(Call(typeof(TestGeminiRunHistoryController), "show", "issue=5"));
            // Runs are newest first, and only the newest is marked First.
            Assert.Equal(new[] { second, first }, history.Runs.Select(r => r.Id));
            Assert.Equal(new[] { true, false }, history.Runs.Select(r => r.First));
            var selected = history.HistorySelected;
            Assert.Equal(new[] { first, 6, 1, 9 }, new[] { selected.SelectedRun, selected.SelectedCase, selected.SelectedStep, selected.SelectedIssue });
            Assert.Equal(new[] { 9 }, history.Runs[1].Cases[0].IssuesRaised.Issues.Select(i => i.Id));
            // The history shows a newline as <br />, while the export below keeps it as it is.
            Assert.Equal("Refused<br />again", history.Runs[1].Cases[0].RunSteps[0].ActualResult);

            m_Host.Referrer = null;
            // The report is built without a referrer.
            var report = (FileContentResult)Call(typeof(TestGeminiRunHistoryController), "runhistory/report/5");
            Assert.Equal("runhistory.xlsx", report.FileDownloadName);
            var sheets = ReadXlsx(report.FileContents);
            // Both runs are named "Nightly". The older run's sheet name carries its id, so the two
            // names differ.
            Assert.Equal(new[] { "Test Plan", "Run - Nightly", $"Run - {first} Nightly" }, sheets.Keys);

            // The plan's totals count the stored results (the first run never finished): pending, passed, failed.
            var plan = sheets["Test Plan"];
            // B4 to B7 read 2, 1, 1, 0. The first run was never finished, so its stored result is
            // pending and the failed total is 0.
            Assert.Equal("Checkout release|Release 2.1 checks|2|1|1|0", string.Join("|", new[] { "B1", "C1", "B4", "B5", "B6", "B7" }.Select(c => plan[c])));
            // A1 is a formula, so it is checked for the plan's key and not for its text.
            Assert.Contains("\"WEB-5\")", plan["A1"]);

            // A run's and a case's result come from their steps: any failed step fails them.
            var failed = sheets[$"Run - {first} Nightly"];
            // Step 1's row keeps the raw newline and is Failed, step 2's row is Pending, and case
            // 7 is Pending. The failed step makes case 6 and the run Failed.
            Assert.Equal("Failed|Ada Byron|Items Raised|Long passwords refused|Test Cases|Failed|1|Refused\nagain|Failed|Pending|Pending",
                string.Join("|", new[] { "A1", "D1", "B4", "C5", "B7", "B8", "B9", "E9", "F9", "F10", "B12" }.Select(c => failed[c])));
            Assert.Contains("\"WEB-9\")", failed["B5"]);
            // Every step of the newer run passed, so the run and its case both read Passed.
            Assert.Equal("Passed|Test Cases|Passed", string.Join("|", new[] { "A1", "B4", "B5" }.Select(c => sheets["Run - Nightly"][c])));
        }

        /// <summary>
        /// The workbook's sheets by name: their cells by reference, as text (a formula with its '=').
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> ReadXlsx(byte[] bytes)
        {
            // The workbook is opened read-only from the returned bytes.
            using (var document = SpreadsheetDocument.Open(new MemoryStream(bytes), false))
            {
                var workbook = document.WorkbookPart;

                // Each sheet's part is looked up through its relationship id. Cells are keyed by
                // reference, and a formula cell is given as "=" plus its formula, which lets
                // hyperlink cells be checked by their target. Two sheets with the same name, or
                // two cells with the same reference, would make ToDictionary throw.
                return workbook.Workbook.Descendants<Sheet>().ToDictionary(s => s.Name.Value, s => ((WorksheetPart)workbook.GetPartById(s.Id)).Worksheet.Descendants<Cell>()
                    .ToDictionary(c => c.CellReference.Value, c => c.CellFormula != null ? "=" + c.CellFormula.Text : c.InnerText));
            }
        }
    }
}
