// Stands in for Microsoft.VisualStudio.Data.Core (Visual Studio's data designer core
// interfaces): the provider object a connection properties object is sited on.
namespace Microsoft.VisualStudio.Data.Core
{
   /// <summary>
   /// A registered data provider as Visual Studio sees it; its registry values (for example
   /// "InvariantName") are read through GetProperty.
   /// </summary>
   public interface IVsDataProvider
   {
      object GetProperty(string name);
   }
}
