/*
 * Converts database object identifiers between text and parts for the identifier model.
 * SplitIntoParts cuts a text identifier at the catalog separator wherever it falls outside quotes,
 * and places the pieces at the right end of an array sized to the object type's part count.
 * UnformatPart then trims and unquotes each piece, and FormatPart turns a part back into text,
 * quoting it when the caller asks for quotes. Every call reads the quote strings and the separator
 * from the site's IVsDataSourceInformation service. SplitIntoParts also reads the part count from
 * IVsDataObjectSupportModel, so Site must provide both services.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Microsoft.VisualStudio.Data.Framework;
using Microsoft.VisualStudio.Data.Framework.AdoDotNet;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;

namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
	[ComVisible(true)]
	public class SDataObjectIdentifierConverter : AdoDotNetObjectIdentifierConverter
	{
		protected override string FormatPart(string typeName, object identifierPart, DataObjectIdentifierFormat format)
		{
			// A missing or DBNull part formats as null, not as empty text.
			if (null == identifierPart || identifierPart is DBNull)
			{
				return null;
			}

			string s = identifierPart.ToString();

			// Quoting happens only when the caller's format includes WithQuotes. RequiresQuoting
			// is true for any non-empty text, so only an empty part stays unquoted.
			if (0 != (DataObjectIdentifierFormat.WithQuotes & format) && RequiresQuoting(s))
			{
				IVsDataSourceInformation srcInfo = Site.GetService(typeof(IVsDataSourceInformation))
					as IVsDataSourceInformation;

				string openQuote = (string)srcInfo["IdentifierOpenQuote"];
				string closeQuote = (string)srcInfo["IdentifierCloseQuote"];

				// Double any quote characters inside the identifier, then enclose it in quotes.
				s = s.Replace(openQuote, openQuote + openQuote);
				if (openQuote != closeQuote)
				{
					s = s.Replace(closeQuote, closeQuote + closeQuote);
				}
				// For example, if both quote strings are ", the part a"b becomes "a""b".
				s = openQuote + s + closeQuote;
			}
			
			return s;
		}

		protected override bool RequiresQuoting(string identifierPart)
		{
			// Null or empty text never needs quotes, which keeps FormatPart from producing a bare
			// pair of quotes.
			if (string.IsNullOrEmpty(identifierPart))
			{
				return false;
			}

			// Every non-empty identifier part is quoted.
			return true;
		}

		// Called by the identifier model
		protected override string[] SplitIntoParts(string typeName, string identifier)
		{
			// Only typeName is required; a null identifier yields an array of all-null slots.
			if (null == typeName)
			{
				throw new ArgumentNullException("typeName");
			}

			IVsDataSourceInformation srcInfo = Site.GetService(typeof(IVsDataSourceInformation))
				as IVsDataSourceInformation;

			string openQuote = (string)srcInfo["IdentifierOpenQuote"];
			string closeQuote = (string)srcInfo["IdentifierCloseQuote"];

			// NOTE: CatalogSeparator is treated as a single character.
			string catalogSep = (string)srcInfo["CatalogSeparator"];

			IVsDataObjectSupportModel objModel = Site.GetService(typeof(IVsDataObjectSupportModel))
				as IVsDataObjectSupportModel;

			IVsDataObjectType objType = null;

			// An unknown type name, or a missing support model, throws because the part count
			// cannot be known.
			if (null == objModel || !objModel.Types.TryGetValue(typeName, out objType))
			{
				throw new ArgumentException();
			}

			List<string> list = new List<string>();

			// Separators inside quoted tokens do not split the identifier.
			bool isInQuote = false;

			if (null != identifier)
			{
				int last = 0;
				for (int i = 0; i < identifier.Length; i++)
				{
					// Inside quotes, a doubled close quote is an escaped quote and i++ steps over
					// its second half, so only a single close quote ends the quoted span. The
					// quote strings and the separator are each compared with one character, so a
					// multi-character value never matches.
					if (isInQuote && closeQuote.Equals(identifier[i].ToString()))
					{
						if (i + 1 < identifier.Length && closeQuote.Equals(identifier[i + 1].ToString()))
						{
							i++;
						}
						else
						{
							isInQuote = false;
						}
					}
					else if (!isInQuote)
					{
						if (openQuote.Equals(identifier[i].ToString()))
						{
							isInQuote = true;
						}
						else if (catalogSep.Equals(identifier[i].ToString()))
						{
							// Each piece keeps its quotes, which UnformatPart strips later. With .
							// as the separator, db."a.b".T yields db, "a.b" and T.
							list.Add(identifier.Substring(last, i - last));
							last = i + 1;
						}
					}
				}
				
				// The last piece is added after the loop; an empty identifier adds nothing, so
				// every slot stays null.
				if (0 != identifier.Length)
				{
					list.Add(identifier.Substring(last));
				}
			}

			string[] temp = new string[objType.Identifier.Count];
			// The pieces fill the rightmost slots, so for a three-part type the text T gives null,
			// null, T.
			list.ToArray().CopyTo(temp, temp.Length - list.Count);
			return temp;
		}

		protected override object UnformatPart(string typeName, string identifierPart)
		{
			if (null == identifierPart)
			{
				return null;
			}

			string result = identifierPart.Trim();

			IVsDataSourceInformation srcInfo = Site.GetService(typeof(IVsDataSourceInformation))
				as IVsDataSourceInformation;

			string openQuote = (string)srcInfo["IdentifierOpenQuote"];
			string closeQuote = (string)srcInfo["IdentifierCloseQuote"];

			if (result.StartsWith(openQuote, StringComparison.Ordinal))
			{
				// Text that opens with a quote but does not close with one is rejected, not
				// returned as is.
				if (!result.EndsWith(closeQuote, StringComparison.Ordinal))
				{
					throw new FormatException();
				}

				// Exactly one character is removed from each end, then the doubling that
				// FormatPart added is undone.
				result = result.Substring(1, result.Length - 2);

				// Undo the doubling of quote characters inside the identifier.
				result = result.Replace(openQuote + openQuote, openQuote);
				if (openQuote != closeQuote)
				{
					result = result.Replace(closeQuote + closeQuote, closeQuote);
				}
			}
			return result;
		}
	}
}
