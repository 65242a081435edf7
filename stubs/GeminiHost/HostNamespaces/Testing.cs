// Stands in for the Gemini host's API: the host namespaces that the Testing app's files import but take nothing from.
// Declared here so the imports resolve; compiled into the Testing app (its csproj links this file).
namespace Solvalix.Foundation.Commons.Security { }
namespace Solvalix.Foundation.Commons.Template { }
namespace Solvalix.Gemini.Models.ApiModels { }
