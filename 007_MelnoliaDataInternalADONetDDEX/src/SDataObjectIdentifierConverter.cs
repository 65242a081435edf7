using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Data.Framework;
using Microsoft.VisualStudio.Data.Framework.AdoDotNet;
using Microsoft.VisualStudio.Data.Services;
using Microsoft.VisualStudio.Data.Services.SupportEntities;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

namespace Melnolia.Data.Internal.ADO.Net.DDEX
{
    /// <summary>
    /// Class to convert data object identifier to string.
    /// </summary>
    [ComVisible(true)]
    public class SDataObjectIdentifierConverter : AdoDotNetObjectIdentifierConverter
    {
        /// <summary>
        /// Formats the specified identifier part to a string.
        /// </summary>
        /// <param name="typeName">
        ///     The type name of the identifier.
        /// </param>
        /// <param name="identifierPart">
        ///     The identifier value.
        /// </param>
        /// <param name="format">
        ///     Flag indicating whether quoting is necessary.
        /// </param>
        /// <returns>
        ///     Identifier string.
        /// </returns>
        protected override string FormatPart(string typeName, object identifierPart, DataObjectIdentifierFormat format)
        {
            // Null and DBNull parts format to null rather than an empty string, so an absent
            // catalog or schema stays absent.
            if (identifierPart == null || identifierPart is DBNull)
            {
                return null;
            }

            string stringPart = identifierPart.ToString();

            // Quoting happens only when the caller asks for quotes and RequiresQuoting agrees;
            // since RequiresQuoting is true for any non-empty part, every non-empty part gets
            // quoted when quotes are requested.
            if ((format & DataObjectIdentifierFormat.WithQuotes) != 0
                    && this.RequiresQuoting(stringPart))
            {   // Quote string if quoting makes the result of quoting valid
                IVsDataSourceInformation srcInfo = this.Site.GetService(typeof(IVsDataSourceInformation)) as IVsDataSourceInformation;
                string openQuote = (string)srcInfo["IdentifierOpenQuote"];
                string closeQuote = (string)srcInfo["IdentifierCloseQuote"];

                // Embedded open quotes are doubled before wrapping so UnformatPart can collapse
                // them back. Example with [ and ]: a]b becomes [a]]b].
                stringPart = stringPart.Replace(openQuote, openQuote + openQuote);

                // When both quotes are the same character the first Replace has already doubled
                // it; doubling again would quadruple it.
                if (openQuote != closeQuote)
                {
                    stringPart = stringPart.Replace(closeQuote, closeQuote + closeQuote);
                }

                stringPart = openQuote + stringPart + closeQuote;
            }

            return stringPart;
        }

        /// <summary>
        /// Check whether the string requires quoting.
        /// </summary>
        /// <param name="identifierPart">Identifier string.</param>
        /// <returns>True if the string needs quoting, otherwise False.</returns>
        protected override bool RequiresQuoting(string identifierPart)
        {
            
            // Null and empty parts are never quoted, so FormatPart returns them as they are.
            if (string.IsNullOrEmpty(identifierPart))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Splits the specified identifier into its parts.
        /// </summary>
        /// <param name="typeName">
        ///     The type name of the identifier.
        /// </param>
        /// <param name="identifier">
        ///     The quoted string identifier.
        /// </param>
        /// <returns>
        ///     Unquoted identifier parts.
        /// </returns>
        protected override string[] SplitIntoParts(string typeName, string identifier)
        {

            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            IVsDataSourceInformation srcInfo = this.Site.GetService(typeof(IVsDataSourceInformation)) as IVsDataSourceInformation;
            string openQuote = (string)srcInfo["IdentifierOpenQuote"];
            string closeQuote = (string)srcInfo["IdentifierCloseQuote"];
            string catalogSeparator = (string)srcInfo["CatalogSeparator"];
            

            IVsDataObjectSupportModel sptModel = this.Site.GetService(typeof(IVsDataObjectSupportModel)) as IVsDataObjectSupportModel;
            IVsDataObjectType objectType = null;

            // Unknown type names are rejected because the part count comes from the object type's
            // identifier definition.
            if (sptModel == null || !sptModel.Types.TryGetValue(typeName, out objectType))
            {
                throw new ArgumentException();
            }

            List<string> parts = new List<string>();

            if (identifier != null)
            {
                bool isQuoted = false;
                int partStart = 0;

                // This scan tracks quote state so that a catalog separator inside a quoted part
                // does not split it. Quote and separator values are compared one character at a
                // time, so multi-character quotes or separators never match.
                for (int index = 0; index < identifier.Length; index++)
                {
                    if (isQuoted && closeQuote.Equals(identifier[index].ToString()))
                    {   // Currently quoted and encountered close quote
                        // A doubled close quote inside a quoted part is an escaped quote; the
                        // second character is skipped so it neither ends quoting nor is seen
                        // again.
                        if (index < identifier.Length - 1 && closeQuote.Equals(identifier[index + 1].ToString()))
                        {   // Quoted close quote, skip quote characters
                            index++;
                        }
                        else
                        {   // Close quote, stop quoting
                            isQuoted = false;
                        }
                    }
                    else if (!isQuoted)
                    {   // Not quoted, encounter open or catalog or schema separator
                        if (openQuote.Equals(identifier[index].ToString()))
                        {   // Open quote, start quoting
                            isQuoted = true;
                        }
                        else if (catalogSeparator.Equals(identifier[index].ToString()))
                        {   // Catalog Separator, add part and continue with next part
                            parts.Add(identifier.Substring(partStart, index - partStart));

                            partStart = index + 1;
                        }
                    }
                }

                // An empty identifier adds no part, so the result is all nulls.
                if (identifier.Length > 0)
                {
                    parts.Add(identifier.Substring(partStart));
                }
            }

            // Parts are right-aligned into an array sized to the type's identifier, leaving
            // leading parts null. Example: "a.b" for a three-part type gives { null, a, b }. More
            // parts than the type allows makes the copy offset negative and the copy throws.
            string[] identifierParts = new string[objectType.Identifier.Count];

            parts.ToArray().CopyTo(identifierParts, identifierParts.Length - parts.Count);

            return identifierParts;
        }

        /// <summary>
        /// Removes the quotes from the specified identifier part and unescapes
        /// any embedded quote characters.
        /// </summary>
        /// <param name="typeName">
        ///     The type name of the identifier.
        /// </param>
        /// <param name="identifierPart">
        ///     The quoted string identifier part.
        /// </param>
        /// <returns>
        ///     Unquoted and unescaped identifier part.
        /// </returns>
        protected override object UnformatPart(string typeName, string identifierPart)
        {

            if (identifierPart == null)
            {
                return null;
            }

            // Surrounding whitespace is trimmed before checking for quotes, so " [x] " unquotes to
            // x.
            string part = identifierPart.Trim();

            IVsDataSourceInformation srcInfo = this.Site.GetService(typeof(IVsDataSourceInformation)) as IVsDataSourceInformation;
            string openQuote = (string)srcInfo["IdentifierOpenQuote"];
            string closeQuote = (string)srcInfo["IdentifierCloseQuote"];

            if (part.StartsWith(openQuote, StringComparison.Ordinal))
            {   // String is quoted identifier part, skip the first quote character
                if (!part.EndsWith(closeQuote, StringComparison.Ordinal))
                {
                    throw new FormatException();
                }

                // Only one character is removed from each end, which assumes one-character quote
                // strings.
                part = part.Substring(1, part.Length - 2);

                part = part.Replace(openQuote + openQuote, openQuote);

                if (openQuote != closeQuote)
                {   // If Open Quote != Close Quote, also unescape doubled Close Quotes
                    part = part.Replace(closeQuote + closeQuote, closeQuote);
                }
            }
            // Unquoted parts are returned trimmed but otherwise unchanged.
            return part;
        }
    }
}
