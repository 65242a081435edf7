using System;
using System.Globalization;
using System.Text;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>DataConverter converts data between server SQL type and client physical type.</summary>
    public partial class DataConverter
    {
        /// <summary>DateTime conversion from string.
        /// This function trims input string based on target column precision to avoid invalid fraction digits
        /// exceeds max fraction digits of target column type.</summary>
        private static object StringToTimestamp(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            // The trim also removes leading blanks, so the fixed offsets used by
            // TrimDateTimeString count from the first real character.
            string s = ((string)source).Trim();

            // we first trim string based on target metadata precision to avoid invalid fraction digits
            int maxTruncateFracLen;
            string dateTimeStr;
            string truncatedFracStr;
            // Example: precision 3 and "2020-01-02 10:11:12.123456" give 19 + 1 + 3 = 23 kept
            // characters, "2020-01-02 10:11:12.123", and the cut-off digits "456".
            TrimDateTimeString(targetMetadata, s, false, out maxTruncateFracLen, out dateTimeStr, out truncatedFracStr);

            UInt64 tempFraction = 0;
            // Cut-off text that is not all digits makes the prefix go through ParseExact first, so
            // a bad date or time surfaces as the format exception, not as a silent truncation.
            if (truncatedFracStr.Length != 0 && !UInt64.TryParse(truncatedFracStr, out tempFraction))
            {
                DateTime.ParseExact(dateTimeStr, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None);
            }

            // we need to check date format first since InvariantCulture uses 'M/d/yyyy'
            StringBuilder dtFormatShort = new StringBuilder("yyyy-MM-dd HH:mm:ss");
            StringBuilder dtFormatShortUS = new StringBuilder("MM/dd/yyyy HH:mm:ss");
            StringBuilder tFormatShort = new StringBuilder("HH:mm:ss");
            if (maxTruncateFracLen != 0)
            {
                // The 'F' specifiers accept from none up to the given number of fraction digits,
                // so shorter fractions still match.
                string fraction = "." + new string('F', maxTruncateFracLen);
                dtFormatShort.Append(fraction);
                tFormatShort.Append(fraction);
                dtFormatShortUS.Append(fraction);
            }
            string[] formats = { dtFormatShort.ToString(), dtFormatShortUS.ToString(), tFormatShort.ToString(),
                "MM/dd/yyyy", "yyyy-MM-dd" };
            // The invariant culture keeps the slashes and colons in these formats literal.
            DateTime value = DateTime.ParseExact(dateTimeStr, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);

            // we need to return warning if it is lossy convert
            if (tempFraction != 0)
            {
                // The warning fires only when the cut-off digits are not all zero, so dropping
                // trailing zeros is never reported.
                ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
                    Properties.Resources.FRACTIONAL_TRUNC, source, Properties.Resources.TYPE_TIME);
            }
            return value;
        }

        /// <summary>DateTimeOffset conversion from string</summary>
        private static object StringToDateTimeOffset(object source, TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            string s = (string)source;

            // we need to check date format first since InvariantCulture uses 'M/d/yyyy'
            StringBuilder dtFormatSecond = new StringBuilder("yyyy-MM-dd HH:mm:ss");
            StringBuilder dtFormatSecondUS = new StringBuilder("MM/dd/yyyy HH:mm:ss");
            if (targetMetadata.Precision != 0)
            {
                // The fraction width is capped at seven, as in TrimDateTimeString, since more
                // than seven 'F' specifiers makes ParseExact reject the format.
                string fraction = "." + new string('F', targetMetadata.Precision >= 7 ? 7 : targetMetadata.Precision);
                dtFormatSecond.Append(fraction);
                dtFormatSecondUS.Append(fraction);
            }
            // The plain forms carry no offset, so with DateTimeStyles.None they take the local
            // time zone's offset.
            string[] formats = { dtFormatSecond.ToString(), dtFormatSecond + " zz", dtFormatSecond + " zzz",
                dtFormatSecondUS.ToString(), dtFormatSecondUS + " zz", dtFormatSecondUS + " zzz" };

            return DateTimeOffset.ParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);

        }

        /// <summary>Trucate input string based on target metadata, we only handle following cases:
        ///  1) X-X-D X:X:X.</summary>
        private static void TrimDateTimeString(TypeMetadata targetMetadata, string inputString, bool treatAsTime,
            out int maxTruncateFracLen, out string DateTimeStr, out string truncatedFracStr)
        {
            // assume 7 max fraction digits
            maxTruncateFracLen = targetMetadata.Precision >= 7 ? 7 : targetMetadata.Precision;

            // YYYY-MM-DD is 10, HH:MM:SS is 8
            int originalLen = 8;
            // Any dash or slash marks a date part, making the fixed prefix 19 characters,
            // otherwise 8 for a time alone.
            if (!treatAsTime && (inputString.Contains("-") || inputString.Contains("/")))
            {
                originalLen = 19;
            }

            DateTimeStr = inputString;
            truncatedFracStr = "";
            // The extra 1 is the decimal point.
            int maxLen = maxTruncateFracLen + originalLen + 1;
            if (maxLen < inputString.Length)
            {
                if (maxTruncateFracLen == 0)
                {
                    DateTimeStr = inputString.Substring(0, originalLen);
                    // The character at originalLen is taken as the separator and dropped, so
                    // "10:11:12.5" at precision 0 gives "10:11:12" and "5".
                    truncatedFracStr = inputString.Substring(originalLen + 1);
                }
                else
                {
                    DateTimeStr = inputString.Substring(0, maxLen);
                    truncatedFracStr = inputString.Substring(maxLen);
                }
            }
        }
        /// <summary>Helper delegate used to convert variable between type.</summary>
        /// <param name="source">Source object.</param>
        /// <param name="sourceMetadata">Source metadata.</param>
        /// <param name="targetMetadata">Target metadata.</param>
        /// <returns>Converted target object.</returns>
        protected delegate object ConvertDelegate(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata,
            IWarningListener warningListener);
    }
}
