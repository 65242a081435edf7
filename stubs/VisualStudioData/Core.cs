// Stands in for Microsoft.VisualStudio.Data.Core (Visual Studio's data designer core
// interfaces): the provider object a connection properties object is sited on, and the
// siteable-object contract.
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

   /// <summary>
   /// An object Visual Studio places on a site of type T after creating it.
   /// </summary>
   public interface IVsDataSiteableObject<T> where T : class
   {
      T Site { get; set; }
   }
}
