using Solvalix.Gemini.Commons.Dto;
using Solvalix.Gemini.Mailer;
using Solvalix.Gemini.Commons.Entity.Alerts;
using Solvalix.Gemini.Infrastructure;

namespace Solvalix.Gemini.Breeze
{
    /// <summary>
    /// Model passed to the close-ticket template; the base class provides the shared alert fields.
    /// </summary>
    public class BreezeCloseTicketTemplateModel : AlertTypeBaseTemplateModel //note must inherit from AlertTypeBaseTemplateModel
    {
        /* Include custom properties you want to show in this template here */

        public IssueDto TheItem { get; set; }  //the item being changed
    }
}
