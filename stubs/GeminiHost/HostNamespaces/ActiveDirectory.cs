// Stands in for the Gemini host's API: the host namespaces that the directory sync app's files import but take nothing from.
// Declared here so the imports resolve; compiled into the ActiveDirectory app (its csproj links this file).
namespace Solvalix.Foundation.Commons.Core { }
namespace Solvalix.Gemini.Commons.Entity.Security { }
namespace Solvalix.Gemini.Commons.System { }
