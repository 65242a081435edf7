/*
 * Converts values between decimal, string, date and date-time-offset forms, each converter taking
 * the boxed source value plus source and target type metadata. Scale is read straight from the
 * decimal bit layout, and any fractional digits dropped to fit a scale are reported through the
 * warning listener or PostWarningOrError rather than failing the conversion. StringToDecimal
 * parses into decimal first and, if that throws, rewrites scientific notation into plain digits so
 * SqlDecimal can parse values beyond decimal's range. The date-time-offset converters mostly pass
 * through the UTC instant, except the string form, which keeps the local part and appends the
 * offset.
 */
using System;
using System.Text;
using System.Data.SqlTypes;
using System.Globalization;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
	public partial class DataConverter
	{
		/// <summary>
		/// A SqlDecimal is unwrapped first, so the rest only sees a decimal. Example with target
		/// scale 2 and value 1.2345: 123.45 is truncated to 123, the nonzero 0.45 remainder posts a
		/// warning, and 1.23 is returned.
		/// </summary>
		private static object DecimalToDecimal(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			if (source is SqlDecimal sqlSource)
				source = sqlSource.Value;
			decimal value = (decimal)source;
			// Bits 16 to 20 of the fourth element hold the number's scale (0 to 28).
			uint scale = (uint)((decimal.GetBits(value)[3] >> 16) & 0x1F);
			if (targetMetadata.Scale < scale)
			{
				decimal powTen = (decimal)Math.Pow(10, targetMetadata.Scale);
				decimal valueTen = value * powTen;
				value = Math.Truncate(valueTen);
				if (decimal.Zero != (valueTen - value))
					ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_DECIMAL);
				value /= powTen;
			}
			return value;
		}

		/// <summary>
		/// Returns a decimal when decimal.Parse succeeds and a SqlDecimal from the fallback, so
		/// callers must accept either boxed type.
		/// </summary>
		private static object StringToDecimal(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			string value = (string)source;
			decimal result;

			// try decimal.parse for numbers in the .NET Decimal range
			try
			{
				result = decimal.Parse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture);
				uint scale = (uint)((decimal.GetBits(result)[3] >> 16) & 0x1F);
				bool truncated = false;
				if (targetMetadata.Scale < scale)
				{
					// source value had scale grater than target scale, must truncate
					decimal powTen = (decimal)Math.Pow(10, targetMetadata.Scale);
					decimal valueTen = result * powTen;
					result = Math.Truncate(valueTen);
					if (decimal.Zero != (valueTen - result))
					{
						PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener,
							Resources.FRACTIONAL_TRUNC, value, Resources.TYPE_DECIMAL);
						truncated = true;
					}
					result /= powTen;
				}
				// On the truncation path the warning has already been posted, so the digit-count
				// check below is skipped to avoid a second one.
				if (truncated)
					return result; // already handled scale

				if (-1 != value.IndexOf('.'))
				{
					// Counts the digits written after the point and subtracts the exponent. For
					// "1.25e-3": 4 - 1 - 1 = 2, minus -3 gives 5, the fractional digits of
					// 0.00125. A warning follows only if the parsed scale is smaller than that
					// count.
					int scaleFromString = (value.Length - value.IndexOf('.')) - 1;
					// check for exponents
					int exp = value.IndexOfAny(new char[] { 'e', 'E' });
					if (-1 != exp)
					{
						scaleFromString = (exp - value.IndexOf('.') - 1);
						scaleFromString -= int.Parse(value.Substring(exp + 1));
					}
					if (scaleFromString > scale)
					{
						// string had more fractional digits than the parsed value kept, warn the user
						PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener,
							Resources.FRACTIONAL_TRUNC, value, Resources.TYPE_DECIMAL);
					}
				}
			}
			catch
			{
				// otherwise, pull out exponent, parse as SqlDecimal, which accepts numbers with 38 digits
				try
				{
					// Only exponent forms are rewritten; a plain string that failed to parse is
					// rethrown here and ends as the conversion error below.
					int expChar = value.IndexOf('e');  // 'e' is the exponent character
					if (-1 == expChar)
					{
						expChar = value.IndexOf('E');
						if (-1 == expChar)
							throw;
					}
					int exponent = int.Parse(value.Substring(expChar + 1));
					StringBuilder tempString = new StringBuilder(value.Substring(0, expChar));
					// Each pass moves the point one place left. For "12.5e-3" the passes give
					// "1.25", then ".125" with a zero inserted to make "0.125", then "0.0125".
					if (0 > exponent)
					{
						// Alter the representation so that 0.[#, -exponent zeros][remaining numbers]
						while (0 > exponent++)
						{
							// The sign is skipped so the point is never moved in front of it.
							int start = ('-' == tempString[0] || '+' == tempString[0]) ? 1 : 0;
							expChar = tempString.ToString().IndexOf('.');
							if (-1 == expChar)
							{
								expChar = tempString.Length;
								tempString.Append('.');
							}
							// When the point already sits just after a leading sign or "0", moving
							// it left means inserting a zero right after the point.
							if (expChar == start)
								tempString.Insert(expChar + 1, '0');
							else if (expChar == start + 1 && '0' == tempString[start])
								tempString.Insert(expChar + 1, '0');
							else
							{
								tempString.Remove(expChar, 1);
								tempString.Insert(expChar - 1, '.');
								if (expChar - 1 == start)
									tempString.Insert(start, '0');
							}
						}
					}
					else
					{
						// Alter the representation so that [1-9].[remaining numbers][exponent - (remaining number count after '.')]
						while (0 < exponent--)
						{
							expChar = tempString.ToString().IndexOf('.');
							if (-1 == expChar)
								tempString.Append('0');
							else
							{
								tempString.Remove(expChar, 1);
								// No point is reinserted when the last digit has just been passed,
								// so the value becomes an integer string.
								if ((expChar + 1) != tempString.Length)
									tempString.Insert(expChar + 1, '.');
							}
						}
					}
					SqlDecimal tempResult = SqlDecimal.Parse(tempString.ToString());
					// SqlDecimal.Scale behaves differently from .NET Decimal.Scale
					if (targetMetadata.Scale < tempResult.Scale)
					{
						// source value had scale grater than target scale, warn the user
						PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener,
							Resources.FRACTIONAL_TRUNC, value, Resources.TYPE_DECIMAL);
					}
					return tempResult;
				}
				catch
				{
					// can't deal with this one... into the arms of the user...
					throw ExceptionBuilder.CreateException(Resources.CONVERSION_ERROR, Resources.TYPE_STRING, Resources.TYPE_DECIMAL, value);
				}
			}
			return result;
		}

        private static object DateTimeOffsetToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DateTimeOffset value = (DateTimeOffset)source;
            // The date and time part is formatted from the local wall-clock time, and the offset
            // follows in the "zzz" form such as "+02:00".
            string dateTimePart = (string)TimestampToString(value.DateTime, sourceMetadata, targetMetadata, warningListener);
            return dateTimePart + " " + value.ToString("zzz");
        }

        private static object DateTimeOffsetToDate(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DateTimeOffset value = (DateTimeOffset)source;
            // The date is taken from the UTC instant, so an offset can move the result to the
            // neighbouring calendar day. Ticks below a millisecond are not checked by the test
            // below.
            DateTime dateTime = value.UtcDateTime;
            if (dateTime.Hour != 0 || dateTime.Minute != 0 || dateTime.Second != 0 || dateTime.Millisecond != 0)
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_DATETIME_OVERFLOW, sourceMetadata, targetMetadata, warningListener,
                    Resources.FRACTIONAL_TRUNC, dateTime.ToString("yyyy-MM-dd hh:mm:ss.fffffff zzz"), Resources.TYPE_DATE);
            return dateTime.Date;
        }

        private static object DateTimeOffsetToTime(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            return TimestampToTime(((DateTimeOffset)source).UtcDateTime, sourceMetadata, targetMetadata, warningListener);
        }

        private static object DateTimeOffsetToTimestamp(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            // The offset is dropped and only the UTC instant is kept.
            return ((DateTimeOffset)source).UtcDateTime;
        }

		private static object DateToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DateTime value = (DateTime)source;

            // convert to string: YYYY-MM-DD
            return string.Format("{0:0000}-{1:00}-{2:00}", value.Year, value.Month, value.Day);
        }

        private static object DateToDateTimeOffset(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DateTime value = (DateTime)source;
            // The offset comes from the DateTime's Kind: zero for UTC and the machine's local
            // offset otherwise.
            return new DateTimeOffset(value);
        }

        private static object DateToTimestamp(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DateTime value = (DateTime)source;
            // Rebuilding from year, month and day drops any time of day and leaves the Kind
            // unspecified.
            return new DateTime(value.Year, value.Month, value.Day);
        }

        private static object StringToDate(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            string value = (string)source;

            string[] formats = { "yyyy-MM-dd", "MM/dd/yyyy" };
            // Only these two patterns are accepted; any other form throws FormatException. The
            // invariant culture keeps the slashes literal.
            return DateTime.ParseExact(value, formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

		private static object DecimalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			if (source is SqlDecimal sqlSource)
			{
				// SqlDecimal
				string value = sqlSource.ToString();
                // Unless the leading-zero setting is on, "0.5" becomes ".5" and "-0.5" becomes
                // "-.5".
                if (!KeepNumStringLeadingZero)
                {
				    if (value.StartsWith("0."))
					    value = value.Substring(1);
				    else if (value.StartsWith("-0."))
					    value = value.Remove(1, 1);
                }
				// The extra digits are cut from the end of the string, with a warning only when
				// they are not all zeros. Example: "1.2300" with scale 4 and metadata scale 2
				// loses "00" silently and returns "1.23".
				if (sqlSource.Scale > sourceMetadata.Scale)
				{
					if (!value.EndsWith("".PadRight(sqlSource.Scale - sourceMetadata.Scale, '0')))
						ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, value, Resources.TYPE_STRING);

					// SPECIAL CASE for scale == 0 where we want to omit the ".0000000..." entirely
					if (0 == sourceMetadata.Scale)
					{
						// Removes the digits and the point. For ".500" with scale 3, 4 - 3 - 1
						// leaves an empty string, which becomes "0".
						value = value.Substring(0, value.Length - sqlSource.Scale - 1);
						if (string.IsNullOrEmpty(value))
							return "0";
					}
					else
					{
						value = value.Substring(0, value.Length - (sqlSource.Scale - sourceMetadata.Scale));
						if ("." == value)
							return "0";
					}
				}
				return value;
			}
			else
			{
				// Decimal
				decimal value = (decimal)source;
				// A zero with scale 0 would format as an empty string under the "#." pattern, so
				// it is answered up front.
				if (decimal.Zero == value && 0 == sourceMetadata.Scale)
					return "0";
				uint scale = (uint)((decimal.GetBits(value)[3] >> 16) & 0x1F);
				if (sourceMetadata.Scale < scale)
				{
					// The remainder is whatever lies past the target scale. For 1.2345 with scale
					// 2 it is 0.45, which warns; the format string below then sets the printed
					// digit count.
					decimal remainder = value * (decimal)Math.Pow(10, sourceMetadata.Scale);
					remainder -= Math.Truncate(remainder);
					if (decimal.Zero != remainder)
						ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, value, Resources.TYPE_STRING);
				}
				if (KeepNumStringLeadingZero)
				{
					// Keep the leading zero
					StringBuilder format = new StringBuilder("0.");

					format.Append(new string('0', (int)sourceMetadata.Scale));
					format.Append("");
					return value.ToString(format.ToString(), CultureInfo.InvariantCulture);
				}
				else
				{
					// Drop the leading zero
					StringBuilder format = new StringBuilder("#.");

					format.Append(new string('0', (int)sourceMetadata.Scale));
					format.Append("");
					string result = value.ToString(format.ToString(), CultureInfo.InvariantCulture);
					return string.IsNullOrEmpty(result) ? "0" : result;
				}
			}
		}
	}
}
