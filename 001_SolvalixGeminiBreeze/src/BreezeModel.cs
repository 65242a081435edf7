/*
 * Holds the values a Breeze issue view is given: the issue and its audit history, recipient and CC
 * addresses, sender and group choice lists, canned responses and a visibility flag.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Commons.Entity;

namespace Solvalix.Gemini.Breeze
{
    public class BreezeModel
    {
        public List<IssueAuditDto> History { get; set; }

        public int IssueId { get; set; }

        public SelectList Groups { get; set; }

        public IssueDto Item { get; set; }

        public string ToEmail { get; set; }

        public string ToName { get; set; }

        public SelectList FromEmail { get; set; }

        public string CCEmail { get; set; }

        public string MailboxReceived { get; set; }

        public List<Pair<int, string>> CannedResponses { get; set; }

        public bool ShowVisibility { get; set; }
        
    }
}
