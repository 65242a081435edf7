using Melnolia.Data.Internal.DataEngine;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;

namespace Melnolia.Data.Internal.Core
{
	/// <summary>
	/// Melnolia .NET Factory class.
	/// </summary>
	internal class VUtilityFactory : UtilityFactory
	{
		/// <summary>
		/// Shared instance of the utility factory.
		/// </summary>
		public static readonly VUtilityFactory Instance = new VUtilityFactory();
	
		/// <summary>
		/// This private constructor prohibits instantiation.
		/// </summary>
		private VUtilityFactory() { }
		
		/// <inheritdoc />
		public override DataConverter CreateDataConverter()
		{
			// Each factory method returns a shared singleton rather than a new object, so every
			// caller of CreateDataConverter receives the same converter instance.
			return VDataConverter.Instance;
		}

		/// <inheritdoc />
		public override TypeMetadataFactory CreateTypeMetadataFactory()
		{
			return VTypeMetadataFactory.Instance;
		}
		
		/// <inheritdoc />
		public override TypeUtilities CreateTypeUtilities()
		{
			// Like the other overrides, this ignores the "Create" naming and hands back the one
			// shared instance.
			return VTypeUtilities.Instance;
		}
	}
}
