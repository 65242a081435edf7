/*
 * Moves identifiers between a short form, in which the default catalog and schema are left out,
 * and a full form, in which they are filled in. Both methods size the result to the object type's
 * identifier part count and place the given parts at its right end. Slot 0 is treated as the
 * catalog and slot 1 as the schema. ContractIdentifier sets those slots to null when they match
 * DefaultCatalog or DefaultSchema from IVsDataSourceInformation, and ExpandIdentifier fills empty
 * ones from the same values.
 */
using Microsoft.VisualStudio.Data.Framework;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;
using System;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
	[ComVisible(true)]
	public class SDataObjectIdentifierResolver : DataObjectIdentifierResolver
	{
		public override object[] ContractIdentifier(string typeName, object[] fullIdentifier)
		{
			// An empty or null type name skips the type lookup and goes to the base resolver.
			if (string.IsNullOrEmpty(typeName))
			{
				// Call the base class method

				return base.ContractIdentifier(typeName, fullIdentifier);
			}
			
			IVsDataObjectSupportModel objModel = Site.GetService(typeof(IVsDataObjectSupportModel))
				as IVsDataObjectSupportModel;

			IVsDataObjectType objType;

			if (!objModel.Types.TryGetValue(typeName, out objType))
			{
				throw new ArgumentException();
			}

			object[] result = new object[objType.Identifier.Count];

			if (fullIdentifier != null)
			{
				// More parts than the type defines cannot be placed in the result and raise
				// FormatException.
				if (fullIdentifier.Length > result.Length)
				{
					throw new FormatException();
				}

				fullIdentifier.CopyTo(result, result.Length - fullIdentifier.Length);
			}

			IVsDataSourceInformation srcInfo = Site.GetService(typeof(IVsDataSourceInformation))
				as IVsDataSourceInformation;
			IVsDataObjectMemberComparer comparer = Site.GetService(typeof(IVsDataObjectMemberComparer))
				as IVsDataObjectMemberComparer;

			// Clear the catalog and schema parts when they match the defaults.
			if (0 < result.Length && !string.IsNullOrEmpty(result[0] as string))
			{
				// Compare the catalog part with the default catalog
				string defaultCatalog = srcInfo["DefaultCatalog"] as string;
				// The site's member comparer decides whether the values match, not plain string
				// equality. For example, parts db, dbo, T with those defaults become null, null,
				// T.
				if (0 == comparer.Compare(string.Empty, result, 0, defaultCatalog))
				{
					result[0] = null;
				}
			}
			if (1 < result.Length && !string.IsNullOrEmpty(result[1] as string))
			{
				// Compare the schema part with the default schema
				string defaultSchema = srcInfo["DefaultSchema"] as string;
				if (0 == comparer.Compare(string.Empty, result, 1, defaultSchema))
				{
					result[1] = null;
				}
			}
			return result;
		}

		public override object[] ExpandIdentifier(string typeName, object[] partialIdentifier)
		{
			// Unlike ContractIdentifier, a null type name throws here instead of going to the base
			// class.
			if (null == typeName)
			{
				throw new ArgumentNullException("typeName");
			}

			IVsDataObjectSupportModel objModel = Site.GetService(typeof(IVsDataObjectSupportModel))
				as IVsDataObjectSupportModel;

			IVsDataObjectType objType;

			if (!objModel.Types.TryGetValue(typeName, out objType))
			{
				throw new ArgumentException();
			}

			object[] result = new object[objType.Identifier.Count];

			if (partialIdentifier != null)
			{
				if (partialIdentifier.Length > result.Length)
				{
					throw new FormatException();
				}

				// A partial identifier T for a three-part type becomes null, null, T before the
				// defaults are filled in.
				partialIdentifier.CopyTo(result, result.Length - partialIdentifier.Length);
			}

			IVsDataSourceInformation srcInfo = Site.GetService(typeof(IVsDataSourceInformation))
				as IVsDataSourceInformation;

			// Fill in the default catalog and schema where they are not given.
			if (0 < result.Length && string.IsNullOrEmpty(result[0] as string))
			{
				// Only string values count, so a slot holding null, empty text or a non-string
				// value is replaced with the default.
				result[0] = srcInfo["DefaultCatalog"] as string; 
			}
			if (1 < result.Length && string.IsNullOrEmpty(result[1] as string))
			{
				result[1] = srcInfo["DefaultSchema"] as string;
			}
			return result;
		}
	}
}
