/*
 * Maps the testing app's URLs onto two controllers: browser-facing paths under
 * apps/solvalix/testing go to the MVC controller "Testing", and paths under api/testing go to the
 * Web API controller "TestingApi", each limited to one HTTP verb. Every route is added unnamed and
 * with a literal path prefix, so a request is matched purely by path, plus verb for the API
 * routes. Paths and action names are coupled to the controllers' method names, so renaming an
 * action without changing its route breaks that endpoint.
 */
using Solvalix.Gemini.Extensibility.Apps;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Http;

namespace Solvalix.Gemini.Testing
{
	/// <summary>
	/// Supplies the app's routes through the IAppRoutes member RegisterRoutes and keeps no state
	/// besides the controller-name constant.
	/// </summary>
	public class TestingRoutes : IAppRoutes
	{
		/// <summary>
		/// Only the apps/solvalix/testing routes use this value; the API routes spell out
		/// "TestingApi" themselves, so changing it leaves those untouched.
		/// </summary>
		const string Controller = "Testing";

		/// <summary>
		/// Adds routes in a fixed order, and a route table uses the first entry that matches. The
		/// literal prefixes here do not overlap, so reordering is harmless now. A new pattern with
		/// parameters could shadow later entries, though. Names are null, so these routes cannot be
		/// used for name-based URL generation, and duplicate names never clash. The internal routes
		/// have no verb constraint, so any method reaches their actions. Both unlink paths reach
		/// CaseUnlink; unlinkplan also supplies the route value type = "testplan", which the plain
		/// unlink path leaves unset. The file routes take fileId only as one to ten digits:
		/// download/42 matches, while download/abc or an eleven-digit id matches no route here. The
		/// API's {caseId}, {stepId} and {planId} segments have no pattern constraint, so any
		/// segment text matches and is left to parameter binding.
		/// </summary>
		public void RegisterRoutes(RouteCollection routes)
		{
			#region Public routes

			#region Internal routes

			// Add step
			routes.MapRoute(null,"apps/solvalix/testing/step/add", new { controller = Controller, action = "StepAdd" });

			// Save step property
			routes.MapRoute(null,"apps/solvalix/testing/step/propertysave", new { controller = Controller, action = "StepSaveProperty" });

			// Get step property
			routes.MapRoute(null,"apps/solvalix/testing/step/propertyget", new { controller = Controller, action = "StepGetProperty" });

			// Delete step
			routes.MapRoute(null,"apps/solvalix/testing/step/delete", new { controller = Controller, action = "StepDelete" });

			// Reorder step
			routes.MapRoute(null,"apps/solvalix/testing/step/reorder", new { controller = Controller, action = "StepReorder" });

			// Item find
			routes.MapRoute(null,"apps/solvalix/testing/item/find", new { controller = Controller, action = "ItemFind" });

			// Item link
			routes.MapRoute(null,"apps/solvalix/testing/item/link", new { controller = Controller, action = "ItemLink" });

			// Item unlink
			routes.MapRoute(null,"apps/solvalix/testing/item/unlink", new { controller = Controller, action = "ItemUnlink" });

			// Case find
			routes.MapRoute(null,"apps/solvalix/testing/case/find", new { controller = Controller, action = "CaseFind" });

			// Case link
			routes.MapRoute(null,"apps/solvalix/testing/case/link", new { controller = Controller, action = "CaseLink" });

			// Case unlink
			routes.MapRoute(null,"apps/solvalix/testing/case/unlink", new { controller = Controller, action = "CaseUnlink" });

			// Case unlink plan
			routes.MapRoute(null,"apps/solvalix/testing/case/unlinkplan", new { controller = Controller, action = "CaseUnlink", type = "testplan" });

			// Runner - run case
			routes.MapRoute(null,"apps/solvalix/testing/runner/run", new { controller = Controller, action = "Run" });

			// Runner - Pass case
			routes.MapRoute(null,"apps/solvalix/testing/runner/pass", new { controller = Controller, action = "RunPass" });

			// Runner - Fail case
			routes.MapRoute(null,"apps/solvalix/testing/runner/fail", new { controller = Controller, action = "RunFail" });

			// Runner - Fail Save Case
			routes.MapRoute(null,"apps/solvalix/testing/runner/failsave", new { controller = Controller, action = "RunFailSave" });

			// Runner - Reset case
			routes.MapRoute(null,"apps/solvalix/testing/runner/reset", new { controller = Controller, action = "RunReset" });

			// Runnner - Fail run case
			routes.MapRoute(null,"apps/solvalix/testing/runner/failrun", new { controller = Controller, action = "RunFailRun" });

			// Runner - Upload file
			routes.MapRoute(null,"apps/solvalix/testing/runner/uploadfile", new { controller = Controller, action = "RunUploadFile" });

			// Runner - Cancel the 'Run' process
			routes.MapRoute(null,"apps/solvalix/testing/runner/cancel", new { controller = Controller, action = "RunCancel" });

			// Runner - Download file
			routes.MapRoute(null,"apps/solvalix/testing/runner/download/{fileId}", new { controller = Controller, action = "DownloadFile" }, new { fileId = @"\d{1,10}" });

			// Runner - Delete file
			routes.MapRoute(null,"apps/solvalix/testing/runner/deletefile/{fileId}", new { controller = Controller, action = "DeleteFile" }, new { fileId = @"\d{1,10}" });

			// Create Sentry
			routes.MapRoute(null,"apps/solvalix/testing/createsentry/create", new { controller = Controller, action = "CreateSentry" });

            #endregion Internal routes
            #endregion Public routes

            #region Api routes

            // Get case
            routes.MapHttpRoute(null, "api/testing/case/get/{caseId}", new { controller = "TestingApi", action = "GetCase" }, new { httpMethod = new HttpMethodConstraint("GET") });

            // Get test items for a case
            routes.MapHttpRoute(null, "api/testing/case/gettestitems/{caseId}", new { controller = "TestingApi", action = "GetCasesTestItems" }, new { httpMethod = new HttpMethodConstraint("GET") });

            // Get steps for a case
            routes.MapHttpRoute(null, "api/testing/case/getsteps/{caseId}", new { controller = "TestingApi", action = "GetCaseSteps" }, new { httpMethod = new HttpMethodConstraint("GET") });

            // Get step
            routes.MapHttpRoute(null, "api/testing/case/getstep/{stepId}", new { controller = "TestingApi", action = "GetCaseStep" }, new { httpMethod = new HttpMethodConstraint("GET") });

            // Create case step
            routes.MapHttpRoute(null, "api/testing/case/createstep", new { controller = "TestingApi", action = "CreateCaseStep" }, new { httpMethod = new HttpMethodConstraint("POST") });

            // Update case step
            routes.MapHttpRoute(null, "api/testing/case/updatestep", new { controller = "TestingApi", action = "UpdateCaseStep" }, new { httpMethod = new HttpMethodConstraint("POST") });

            // Delete case step
            routes.MapHttpRoute(null, "api/testing/case/deletestep/{stepId}", new { controller = "TestingApi", action = "DeleteCaseStep" }, new { httpMethod = new HttpMethodConstraint("DELETE") });

            // Get plan
            routes.MapHttpRoute(null, "api/testing/plan/get/{planId}", new { controller = "TestingApi", action = "GetPlan" }, new { httpMethod = new HttpMethodConstraint("GET") });

            // Get cases for a plan
            routes.MapHttpRoute(null, "api/testing/plan/getcases/{planId}", new { controller = "TestingApi", action = "GetPlanCases" }, new { httpMethod = new HttpMethodConstraint("GET") });

            // Create run
            routes.MapHttpRoute(null, "api/testing/plan/createrun", new { controller = "TestingApi", action = "CreateRun" }, new { httpMethod = new HttpMethodConstraint("POST") });

            // Update run steps
            routes.MapHttpRoute(null, "api/testing/plan/updaterunsteps", new { controller = "TestingApi", action = "UpdateRunSteps" }, new { httpMethod = new HttpMethodConstraint("POST") });

            // Update run step
            routes.MapHttpRoute(null, "api/testing/plan/updaterunstep", new { controller = "TestingApi", action = "UpdateRunStep" }, new { httpMethod = new HttpMethodConstraint("POST") });
            #endregion Api routes
        }
	}
}
