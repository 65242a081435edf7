/*
 * Carries what Show passes to the merge view: issue id and key, link type and status choices,
 * quoted linked keys.
 */
using System.Web.Mvc;

namespace Solvalix.Gemini.Breeze
{
    public class MergeModel
    {
        public int IssueId { get; set; }

        public string IssueKey { get; set; }

        public SelectList LinkTypes { get; set; }

        public SelectList Stauses { get; set; }

        public string Links { get; set; }

    }
}
