/*
 * Plain model holding string data, button text, an add-comment flag, and a URL set only inside its
 * assembly.
 */
using Solvalix.Gemini.Models;

namespace Solvalix.Gemini.Breeze
{
    public class BreezeCloseTicketModel : BaseModel
    {
        public string Data { get; set; }
        public string CommentButtonText { get; set; }
        public bool AddComment { get; set; }
        public string Url { get; internal set; }
    }
}
