/*
 * Maps four URLs under api/breezereply to the BreezeApi controller actions: three for GET and one
 * for POST.
 */
using System.Web.Http;
using System.Web.Mvc;
using Solvalix.Gemini.Extensibility.Apps;

namespace Solvalix.Gemini.Breeze
{
    public class BreezeApiRoutes : IAppRoutes
    {
        private const string Controller = "BreezeApi";

        public void RegisterRoutes(System.Web.Routing.RouteCollection routes)
        {
            // The {issueid} and {responseid} segments bind to the action's issueId and responseId
            // parameters by name, ignoring case.
            routes.MapHttpRoute(null, "api/breezereply/getoptions/{issueid}", new { controller = Controller, action = "GetReplyOptions" }, new { httpMethod = new System.Web.Routing.HttpMethodConstraint(new string[] { "GET" }) });
            routes.MapHttpRoute(null, "api/breezereply/getcannedresponses/{issueid}", new { controller = Controller, action = "GetCannedResponses" }, new { httpMethod = new System.Web.Routing.HttpMethodConstraint(new string[] { "GET" }) });
            routes.MapHttpRoute(null, "api/breezereply/getcannedresponse/{issueid}/{responseid}", new { controller = Controller, action = "GetCannedResponse" }, new { httpMethod = new System.Web.Routing.HttpMethodConstraint(new string[] { "GET" }) });
            
            // Only POST reaches PostReply; the EmailReplyOptions argument comes from the request
            // body.
            routes.MapHttpRoute(null, "api/breezereply/reply/{issueid}", new { controller = Controller, action = "PostReply" }, new { httpMethod = new System.Web.Routing.HttpMethodConstraint(new string[] { "POST" }) });
        }
    }
}
