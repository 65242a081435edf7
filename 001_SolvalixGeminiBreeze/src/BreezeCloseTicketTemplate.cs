/*
 * Adds nothing to AlertTemplate; it only gives the template its own distinct type.
 */
using Solvalix.Foundation.Commons.Extensions;
using Solvalix.Gemini.Commons.Entity;

namespace Solvalix.Gemini.Breeze
{
    public class BreezeCloseTicketTemplate : AlertTemplate
    {
    }
}
