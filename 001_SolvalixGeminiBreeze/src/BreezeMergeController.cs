/*
 * Serves a Gemini widget that merges other issues into the shown one. Show builds a MergeModel
 * with link type labels, final status labels and the keys of issues already linked to the shown
 * one, then renders views\merge.cshtml. Merge is reached through the merge/{issueid} app URL and
 * takes a list of issue references. For each reference it can resolve, it appends that issue's
 * description to the target and copies its attachments, enquiry rows, comment audit rows and
 * comments by direct SQL. It can also link each merged issue to the target and move it to a
 * status. The target description is written back once, after all references are handled.
 */
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Extensions;
using Solvalix.Gemini.Extensibility;
using Solvalix.Gemini.Extensibility.Apps;
using Solvalix.Gemini.Infrastructure.Apps;
using Solvalix.Gemini.Infrastructure.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Web.SessionState;

namespace Solvalix.Gemini.Breeze
{
    /// <summary>
    /// Output caching is off, session is read-only, and ASP.NET request validation is disabled, so
    /// posted text containing markup is not rejected; the App attributes register this class as the
    /// Breeze widget.
    /// </summary>
    [OutputCache(NoStore = false, Duration = 0, Location = System.Web.UI.OutputCacheLocation.None)]
    [SessionState(System.Web.SessionState.SessionStateBehavior.ReadOnly)]
    [ValidateInput(false)]
    [AppType(AppTypeEnum.Widget), AppGuid("4192EAA7-9D09-4E36-97C3-64FCE039EDB4"), 
        AppControlGuid("005D8580-5925-49C0-A09A-7A51773581D0"), AppName("Breeze"),
        AppKey("Breeze"), AppDescription("Breeze"), AppAuthor("Solvalix")]
    public class BreezeMergeController : BaseAppController
    {

        /// <summary>
        /// Builds the widget markup for an issue; issue is dereferenced at once, so callers must
        /// pass one despite the null default.
        /// </summary>
        public override WidgetResult Show(IssueDto issue = null)
        {
            WidgetResult result = new WidgetResult();
            result.Success = true;

            MergeModel model = new MergeModel();
            model.IssueId = issue.Id;
            model.IssueKey = issue.IssueKey;
            // Labels are de-duplicated across all templates, so a label shared by several
            // templates appears once; Merge later resolves the chosen label within each merged
            // issue's own template.
            model.LinkTypes = new SelectList(MetaManager.LinkTypeGetAll().Select(l => l.Label).Distinct());
            // Only statuses flagged final are offered, also as distinct labels.
            model.Stauses = new SelectList(MetaManager.StatusGetAll().FindAll(s=>s.Entity.IsFinal).Select(s => s.Entity.Label).Distinct());

            // Takes both ends of every link, so the list can hold this issue's own key as well as
            // the linked ones; Distinct below removes repeats.
            var linkIds = issue.Links.Select(l => l.OtherIssue.IssueKey).ToList();
            linkIds.AddRange(issue.Links.Select(l => l.Issue.IssueKey));

            // Turns the keys into a quoted, comma separated list for the view: keys GEM-1 and
            // GEM-2 become "GEM-1","GEM-2".
            model.Links = linkIds.Distinct().ToList().ToDelimited().TrimEnd(',');
            model.Links = '"'+model.Links.Replace(",", "\",\"")+'"';

            result.Markup = new WidgetMarkup(@"views\merge.cshtml", model);
            return result;
        }

        public override WidgetResult Caption(IssueDto issue = null)
        {
            return new WidgetResult() { Success = true, Markup = { Html = "Merge" } };
        }

        /// <summary>
        /// issueId is the target. Each merge entry is text that IssueHelper.GetIssueId turns into
        /// an id, and entries giving 0 or no issue are skipped. link and status switch on the
        /// optional link and status change, with linkName and statusName as the preferred labels.
        /// </summary>
        [AppUrl("merge/{issueid}")]
        public ActionResult Merge(int issueId, List<string> merge, bool link, string linkName, bool status, string statusName)
        {
     
            var issue = IssueManager.Get(issueId, false);

            // Merged descriptions are appended in the order of the merge list and saved only after
            // the loop.
            var issueDescription = new StringBuilder( issue.Description ); 

            // Loaded once and reused for every merged issue.
            var allLinkTypes = MetaManager.LinkTypeGetAll();
            var allStatuses = MetaManager.StatusGetAll();

            foreach (var item in merge)
            {
                var idMatch = IssueHelper.GetIssueId(item);
                if (idMatch != 0)
                {
                    var mergeIssue = IssueManager.Get(idMatch, false);

                    if (mergeIssue != null)
                    {
                        // Adds a bold separator naming the source issue id, then the source
                        // description as HTML.
                        issueDescription.AppendFormat("<br/><br/><span style='font-weight:bold;'>------ From: GEM:{0} ------</span><br/>{1}", mergeIssue.Id, mergeIssue.Description);

                        // Copies only issue-level attachments (commentid IS NULL); comment
                        // attachments are copied inside the comment loop so they can point at the
                        // new comment ids.
                        SQLService.Instance.ExecuteQuery(@"INSERT INTO gemini_issueattachments(projectid, issueid, commentid, contenttype, contentlength, thefilename, filecontent, created)
                                                                 SELECT @projectid, @issueid, commentid, contenttype, contentlength, thefilename, filecontent, created
                                                                 FROM gemini_issueattachments WHERE issueid=@id AND commentid IS NULL", new { issueId = issueId, projectid = issue.Entity.ProjectId, id = idMatch });

                        // Copies the source's enquiry rows onto the target with the target project
                        // and bracketed key. They still hold source comment ids, which the loop
                        // below rewrites, so this copy must come first.
                        SQLService.Instance.ExecuteQuery(@"INSERT INTO breeze_enquiry(queueid, issueid, projectid, issuekey, issuecommentid, alerttemplateid, enquirysource, enquirydata, rawenquiry, rawid, cancontact, acknowledged, received, created)
                                                                 SELECT queueid, @issueid, @projectid, @issuekey, issuecommentid, alerttemplateid, enquirysource, enquirydata, rawenquiry, rawid, cancontact, acknowledged, received, created
                                                                 FROM breeze_enquiry WHERE issueid=@id", new { issueId = issueId, projectid = issue.Entity.ProjectId, issuekey='['+issue.IssueKey+']', id = idMatch });

                        // Copies the comment-association audit rows, whose idbefore and idafter
                        // keep source comment ids until the loop rewrites them.
                        SQLService.Instance.ExecuteQuery(@"INSERT INTO gemini_issueaudit(issueid, projectid, userid, username, attributechanged, fieldchanged, iscustom, valuebefore, valueafter, idbefore, idafter, created)
                                                                 SELECT @issueid, @projectid, userid, username, attributechanged, fieldchanged, iscustom, valuebefore, valueafter, idbefore, idafter, created
                                                                 FROM gemini_issueaudit WHERE issueid=@id AND fieldchanged='AssociatedComments'", new { issueId = issueId, projectid = issue.Entity.ProjectId, id = idMatch });


                        foreach (var comment in mergeIssue.Comments)
                        {
                            // Duplicates the comment under the target issue and reads the new
                            // commentid back from the OUTPUT clause; First takes that single
                            // value.
                            var id = SQLService.Instance.RunQuery<int>(@"INSERT INTO gemini_issuecomments (userid, issueid, projectid, comment, username, isclosing, visibility, created, originatortype, originatordata)
                                                                                    OUTPUT CAST(INSERTED.commentid AS INT)
                                                                                    SELECT userid, @issueid, @projectid, comment, username, isclosing, visibility, created, originatortype, originatordata
                                                                                     FROM gemini_issuecomments WHERE commentid=@commentid", new { issueid = issue.Id, projectid = issue.Entity.ProjectId, commentid = comment.Entity.Id }).First();

                            //breeze enquires use this as reference to comment
                            SQLService.Instance.ExecuteQuery(@"UPDATE breeze_enquiry SET issuecommentid = @newId
                                                                              WHERE issueid = @issueid AND issuecommentid = @oldId", new { newId = id, issueid = issueId, oldId = comment.Entity.Id });

                            // Re-points the copied audit rows from the old comment id to the new
                            // one, before and after values separately. Only rows on the target
                            // issue are touched, so the source rows are unchanged.
                            SQLService.Instance.ExecuteQuery(@"UPDATE gemini_issueaudit SET idbefore = @newId
                                                                              WHERE issueid = @issueid AND idbefore = @oldId AND fieldchanged='AssociatedComments'", new { newId = id, issueid = issueId, oldId = comment.Entity.Id });

                            SQLService.Instance.ExecuteQuery(@"UPDATE gemini_issueaudit SET idafter = @newId
                                                                              WHERE issueid = @issueid AND idafter = @oldId AND fieldchanged='AssociatedComments'", new { newId = id, issueid = issueId, oldId = comment.Entity.Id });           

                            // Copies the source comment's attachments onto the new comment id.
                            SQLService.Instance.ExecuteQuery(@"INSERT INTO gemini_issueattachments(projectid, issueid, commentid, contenttype, contentlength, thefilename, filecontent, created)
                                                                SELECT @projectid, @issueid, @commentid, contenttype, contentlength, thefilename, filecontent, created
                                                                FROM gemini_issueattachments WHERE issueid=@id AND commentid = @oldId", new { issueId = issueId, projectid = issue.Entity.ProjectId, oldId = comment.Entity.Id, id = idMatch, commentid = id });
                        }

                        if (link)
                        {
                            // Prefers a link type in the merged issue's template whose label
                            // matches linkName ignoring case, otherwise the first type in that
                            // template; with none, no link is made. The link runs from the merged
                            // issue to the target.
                            var linkType = allLinkTypes.Find(l => l.TemplateId == mergeIssue.Project.TemplateId && l.Label.Equals(linkName, StringComparison.InvariantCultureIgnoreCase));
                            if (linkType == null) linkType = allLinkTypes.Find(l => l.TemplateId == mergeIssue.Project.TemplateId); //any link works here
                            if (linkType != null)
                            {
                                IssueManager.IssueLinkCreate(mergeIssue.Id, issue.Id, linkType.Id);
                            }
                        }

                        if (status)
                        {
                            // Same fallback for status: a matching label in the merged issue's
                            // template, else its first final status; only the merged issue
                            // changes.
                            var statusItem = allStatuses.Find(s => s.Entity.TemplateId == mergeIssue.Project.TemplateId && s.Entity.Label.Equals(statusName, StringComparison.InvariantCultureIgnoreCase));
                            if (statusItem == null) statusItem = allStatuses.Find(s => s.Entity.TemplateId == mergeIssue.Project.TemplateId && s.Entity.IsFinal == true);
                            if (statusItem != null)
                            {
                                mergeIssue.Entity.StatusId = statusItem.Entity.Id;
                                IssueManager.Update(mergeIssue.Entity);
                            }
                        }
                    }
                }
            }

            // Saved even when no entry resolved, which leaves the description unchanged.
            issue.Entity.Description = issueDescription.ToString();
            IssueManager.Update(issue.Entity);

            // Echoes the submitted list as given, including skipped entries.
            return JsonSuccess(merge, "");
        }
    }
}
