/*
 * Builds the Testing app's data in the host's repositories, on top of what HostData.Load created.
 * It adds the users, two project templates with their issue types and custom fields, and retypes
 * the existing issues. It then creates a test plan and three test cases, gives some cases steps
 * and links some cases to the existing issues. The order matters: types must exist before issues
 * use them, and issues 1 to 4 are retyped before issues 5 to 8 are created, so the loop leaves the
 * new ones alone.
 */
namespace GeminiHostExample
{
    using Solvalix.Gemini.Commons.Entity;
    using Solvalix.Gemini.Commons.Meta;

    /// <summary>
    /// The host's data for the Testing app, on top of HostData.Load: project templates (WEB on
    /// Software, OPS on Service desk) with their issue types (Bug 1, Test Plan 2, Test Case 3, Task 4)
    /// and the Software template's test fields; the plan WEB-5 with the cases WEB-6 (two steps, tests
    /// WEB-1), WEB-7 (one step, tests WEB-2) and WEB-8 (no steps).
    /// </summary>
    public static class TestingData
    {
        public static void Load(AppHost host)
        {
            var context = host.Context;

            // LoadUsers also sets user 1 as the request's user; the issues below are reported by
            // that user.
            HostData.LoadUsers(host);

            context.ProjectTemplates.Create(new InstalledProjectTemplate() { Id = 1, Name = "Software" });
            context.ProjectTemplates.Create(new InstalledProjectTemplate() { Id = 2, Name = "Service desk" });
            // These assignments replace any TemplateId the projects already had.
            context.Projects.Get(1).TemplateId = 1;
            context.Projects.Get(2).TemplateId = 2;

            // All four types get an empty Screen. The summary's ids 1 to 4 follow the order they
            // are created in.
            context.Meta.TypeCreate(new IssueType() { TemplateId = 1, Label = "Bug", Screen = new Screen() });
            context.Meta.TypeCreate(new IssueType() { TemplateId = 1, Label = "Test Plan", Tag = "PLAN", Screen = new Screen() });
            context.Meta.TypeCreate(new IssueType() { TemplateId = 1, Label = "Test Case", Tag = "CASE", Screen = new Screen() });
            context.Meta.TypeCreate(new IssueType() { TemplateId = 2, Label = "Task", Screen = new Screen() });

            foreach (var name in new[] { "Run Status", "Test Type", "Preconditions", "Expected Results" })
            {
                // All four fields are created the same way, with the same Type and on template 1
                // only, so only project WEB's issues can use them.
                context.CustomFields.Create(new CustomField() { Name = name, ScreenLabel = name, Type = "R", TemplateId = 1 });
            }

            foreach (var issue in context.Issues.GetAll())
            {
                // Issues in project 1 become type 1 and all others type 4. For example, issue 3 in
                // project 2 becomes type 4.
                issue.TypeId = issue.ProjectId == 1 ? 1 : 4;
                context.Issues.Update(issue);
            }

            // The plan's description contains HTML markup.
            context.Issues.Create(new Issue() { Id = 5, ProjectId = 1, TypeId = 2, Title = "Checkout release", Description = "Release <b>2.1</b> checks", ReportedBy = 1 });
            context.Issues.Create(new Issue() { Id = 6, ProjectId = 1, TypeId = 3, Title = "Log in with a long password", ReportedBy = 1 });
            context.Issues.Create(new Issue() { Id = 7, ProjectId = 1, TypeId = 3, Title = "Discount code lowers the total", ReportedBy = 1 });
            context.Issues.Create(new Issue() { Id = 8, ProjectId = 1, TypeId = 3, Title = "Log out", ReportedBy = 1 });

            var tests = context.Tests;
            tests.TestCaseStepCreate(new TestCaseStep() { TestCaseId = 6, Description = "Open the login page", ExpectedResult = "The form shows" });
            tests.TestCaseStepCreate(new TestCaseStep() { TestCaseId = 6, Description = "Log in with 65 characters", ExpectedResult = "The dashboard opens" });
            tests.TestCaseStepCreate(new TestCaseStep() { TestCaseId = 7, Description = "Add an item and code SAVE10", ExpectedResult = "The total drops by 10%" });
            // The loop links cases 6, 7 and 8 to plan 5.
            for (var caseId = 6; caseId <= 8; caseId++)
            {
                // The order is caseId minus 5, so cases 6, 7 and 8 get positions 1, 2 and 3.
                tests.TestPlanTestCaseMappingCreate(new TestPlanTestCase() { TestPlanId = 5, TestCaseId = caseId, TestCaseOrder = caseId - 5 });
            }

            // These links connect case 6 to issue 1 and case 7 to issue 2; case 8 tests no issue.
            tests.TestCaseTestIssueCreate(new TestCaseTestIssue() { TestCaseId = 6, IssueId = 1 });
            tests.TestCaseTestIssueCreate(new TestCaseTestIssue() { TestCaseId = 7, IssueId = 2 });
        }
    }
}
