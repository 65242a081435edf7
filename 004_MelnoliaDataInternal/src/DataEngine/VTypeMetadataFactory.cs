/*
 * Provides the single instance of a type-metadata factory. Custom type 2002 is built from the base
 * metadata for type 16 with value -1 and tagged with user data type 2002. Every other type goes to
 * the base factory. The overload without a signed flag forwards with false.
 */
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.DataEngine
{
	internal sealed class VTypeMetadataFactory : TypeMetadataFactory
	{
		internal static readonly VTypeMetadataFactory Instance = new VTypeMetadataFactory();

		private VTypeMetadataFactory()
		{
		}

		protected override TypeMetadata CreateCustomTypeMetadata(ushort type, bool isSigned, TypeMetadata.SourceType source)
		{
			if (type == 2002)
			{
				TypeMetadata typeMetadata = TypeUtils.CreateTypeMetadata(
                    16, -1,
                    TypeUtils.GetTypeName(16, -1));
				typeMetadata.UserDataType = 2002;
				return typeMetadata;
			}
			return base.CreateCustomTypeMetadata(type, isSigned, source);
		}

		protected override TypeMetadata CreateCustomTypeMetadata(ushort type, TypeMetadata.SourceType source)
		{
			return CreateCustomTypeMetadata(type, false, source);
		}
	}
}
