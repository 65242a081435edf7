/*
 * Provides the single instance of the custom mapping between SQL type codes and framework types,
 * which the TypeUtilities base class uses for custom types.
 */
using System;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Util;

namespace Melnolia.Data.Internal.DataEngine
{
	/// <summary>
	/// Maps type 0 to string and type 2002 to decimal, and MelnoliaNumeric back to 2002; other
	/// types fall through to the base mappings.
	/// </summary>
	internal sealed class VTypeUtilities : TypeUtilities
	{
		internal static readonly VTypeUtilities Instance = new VTypeUtilities();

		private VTypeUtilities()
		{
		}

		protected override Type GetCustomFrameworkType(int type, out bool isSigned)
		{
			switch (type)
			{
				case 0:
					isSigned = false;
					return typeof(string);
				case 2002:
					isSigned = true;
					return typeof(decimal);
				default:
					// Any other type code is passed to the base mapping as signed.
					isSigned = true;
					return GetFrameworkType(type, isSigned);
			}
		}

		protected override int GetCustomSqlType(Type type, out bool isSigned)
		{
			// Matches only the exact MelnoliaNumeric type, not types derived from it.
			if (typeof(MelnoliaNumeric) == type)
			{
				isSigned = true;
				return 2002;
			}
			return base.GetCustomSqlType(type, out isSigned);
		}

		protected override int GetCustomSizeInBytes(int type)
		{
			return base.GetCustomSizeInBytes(type);
		}

		/// <summary>
		/// Type 2002 is always reported as custom; any other code is decided by the base class.
		/// </summary>
		public override bool IsCustomType(int sqlType)
		{
			if (sqlType == 2002)
			{
				return true;
			}
			else
			{
				return base.IsCustomType(sqlType);
			}
		}

		protected override bool IsCustomTypeBestMatch(int sqlType) {
			return base.IsCustomTypeBestMatch(sqlType);
		}
	}
}
