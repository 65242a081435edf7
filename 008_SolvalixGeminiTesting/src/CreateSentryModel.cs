/*
 * Carries the two option lists, templates and screen templates, that a view renders as dropdown
 * selections.
 */
using Solvalix.Gemini.Extensibility.Apps;
using System.Collections.Generic;
using System.Web.Mvc;

namespace Solvalix.Gemini.Testing
{
    public class CreateSentryModel
    {
        public IEnumerable<SelectListItem> Templates { get; set; }
        public IEnumerable<SelectListItem> ScreenTemplates { get; set; }
    }
}
