/*
 * Converts values between strings, numbers, bits, GUIDs, interval spans, times and timestamps,
 * with every method sharing one signature of source value, source and target metadata, and warning
 * listener. The string-to-interval parsers trim the text and split it on spaces, colons and
 * points. They parse each field and build a DSITimeSpan or DSIMonthSpan from magnitudes, keeping
 * the sign in a separate IsNegative flag, then hand the finished span to a CheckLeading* helper
 * with the target metadata. Fractional seconds are cut or zero-padded to the target precision, and
 * extra nonzero digits report truncation through PostWarningOrError instead of rounding. Time and
 * timestamp-to-string methods build composite format strings whose fraction width follows the
 * source precision.
 */
using System;
using System.Globalization;
using System.Text;
using System.Runtime.InteropServices;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
	public partial class DataConverter
	{
		////////////////////////////////////////////////////////////////////////////
		// 
		// Identical conversions
		//
		private static Object IdenticalConversion(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			// Returns the same reference unchanged; both metadata arguments and the listener are
			// ignored.
			return source;
		}

		////////////////////////////////////////////////////////////////////////////
		// 
		// Number conversions
		//
		private static Object WholeNumberToString(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			// No format or culture is passed, so the boxed type's default ToString decides the
			// text.
			return source.ToString();
		}
		private static Object SingleToString(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			// The "R" round-trip format keeps enough digits for the text to parse back to the same
			// Single, with the invariant culture's point.
			return ((Single)source).ToString("R", CultureInfo.InvariantCulture);
		}
		private static Object DoubleToString(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			// The "R" round-trip format keeps enough digits for the text to parse back to the same
			// Double, with the invariant culture's point.
			return ((Double)source).ToString("R", CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Exact "1" or "0" after trimming take a fast path. Any other text must parse as an
		/// invariant-culture float in [0, 2), and a fraction is truncated toward zero with a
		/// warning: "0.7" gives false, "1.5" gives true, and "2" or "-0.1" throw a conversion
		/// error.
		/// </summary>
		private static Object StringToBit(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();

			if (source_str.Equals("1")) return true;
			if (source_str.Equals("0")) return false;

			Double source_d;
			// NumberStyles.Float accepts a sign, a decimal point and an exponent, so "1e0" parses
			// to 1.0 and returns true with no warning.
			if (!Double.TryParse(source_str, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out source_d))
			{
				throw ExceptionBuilder.CreateException(Resources.CONVERSION_ERROR, Resources.TYPE_STRING, Resources.TYPE_BIT, source.ToString());
			}

			// This rejects negatives and anything at or above 2 before truncation, so only values
			// that truncate to 0 or 1 reach the branches below.
			if ((0.0 > source_d) || (2.0 <= source_d))
			{
				throw ExceptionBuilder.CreateException(Resources.CONVERSION_ERROR, Resources.TYPE_STRING, Resources.TYPE_BIT, source.ToString());
			}

			if (1.0 == source_d) return true;
			if (0.0 == source_d) return false;

			// At this point source_d lies strictly inside (0, 1) or (1, 2), and the comparisons
			// choose the truncated bit.
			if (1.0 > source_d)
			{
				ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_BIT);
				return false;
			}
			if (2.0 > source_d)
			{
				ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_BIT);
				return true;
			}

			// unexpected case..
			throw ExceptionBuilder.CreateException(Resources.CONVERSION_ERROR, Resources.TYPE_STRING, Resources.TYPE_BIT, source.ToString());
		}

		////////////////////////////////////////////////////////////////////////////
		// 
		// String -> Interval
		//
		private static Object StringToDayInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			// The text is one signed whole number of days; for example, "-5" becomes a 5-day span
			// with IsNegative set.
			String source_str = ((String)source).Trim();

			long sl;
			if (!Int64.TryParse(source_str, out sl))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_DAY_INTERVAL_FORMAT, source_str);
			}

			DSITimeSpan span = new DSITimeSpan((uint)Math.Abs(sl), 0);
			if (sl < 0) { span.IsNegative = true; }

			// The leading field is checked against the target metadata only after the magnitude
			// and sign are both in place.
			CheckLeadingDay(span, targetMetadata);

			return span;
		}
		/// <summary>
		/// Expects "D H" split at the first space; for example, "-3 4" gives 3 days and 4 hours,
		/// negative. The day part may carry a sign, but the hour part is parsed unsigned, so a
		/// minus sign there fails.
		/// </summary>
		private static Object StringToDayToHourInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();
			int firstSpace = source_str.IndexOf(' ');

			long v1 = 0;
			uint v2 = 0;
			if ((-1 == firstSpace) || !Int64.TryParse(source_str.Substring(0, firstSpace), out v1) || !UInt32.TryParse(source_str.Substring(firstSpace + 1), out v2))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_DAYHOUR_INTERVAL_FORMAT, source_str);
			}

			DSITimeSpan span = new DSITimeSpan((uint)Math.Abs(v1), v2);
			// The sign comes from the text's first character, not from v1, so "-0 5" still yields
			// a negative span even though the parsed day is zero.
			span.IsNegative = source_str.StartsWith("-");

			CheckLeadingDay(span, targetMetadata);

			return span;
		}
		private static Object StringToDayToMinuteInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();
			int firstSpace = source_str.IndexOf(' ');
			// The colon is searched only after the space. Without a space, firstSpace is -1 and
			// the search starts at 0, but the -1 check below still rejects the text.
			int firstColon = source_str.IndexOf(':', firstSpace + 1);

			long v1 = 0;
			uint v2 = 0;
			uint v3 = 0;
			// For example, "2 03:15" gives 2 days, 3 hours and 15 minutes, and the five-argument
			// DSITimeSpan takes days, hours, minutes, seconds and fraction in that order.
			if ((-1 == firstSpace) || (-1 == firstColon) ||
				!Int64.TryParse(source_str.Substring(0, firstSpace), out v1) ||
				!UInt32.TryParse(source_str.Substring(firstSpace + 1, firstColon - firstSpace - 1), out v2) ||
				!UInt32.TryParse(source_str.Substring(firstColon + 1), out v3))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_DAYMINUTE_INTERVAL_FORMAT, source_str);
			}

			DSITimeSpan span = new DSITimeSpan((uint)Math.Abs(v1), v2, v3, 0, 0);
			span.IsNegative = source_str.StartsWith("-");

			CheckLeadingDay(span, targetMetadata);

			return span;
		}
		/// <summary>
		/// Expects "D H:M:S" with an optional fraction after the seconds, such as "1 02:03:04.5".
		/// </summary>
		private static Object StringToDayToSecondInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();
			int firstSpace = source_str.IndexOf(' ');
			int firstColon = source_str.IndexOf(':', firstSpace + 1);
			int secondColon = source_str.IndexOf(':', firstColon + 1);

			long v1 = 0;
			uint v2 = 0;
			uint v3 = 0;
			uint v4 = 0;
			uint v5 = 0;
			if ((-1 == firstSpace) || (-1 == firstColon) || (-1 == secondColon) ||
				!Int64.TryParse(source_str.Substring(0, firstSpace), out v1) ||
				!UInt32.TryParse(source_str.Substring(firstSpace + 1, firstColon - firstSpace - 1), out v2) ||
				!UInt32.TryParse(source_str.Substring(firstColon + 1, secondColon - firstColon - 1), out v3))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_DAYSECOND_INTERVAL_FORMAT, source_str);
			}

			// Everything after the second colon is the seconds field, which may hold a point and
			// fraction digits.
			String str_sec = source_str.Substring(secondColon + 1);
			int separator = str_sec.IndexOf('.');
			if (-1 == separator)
			{
				if (!UInt32.TryParse(str_sec, out v4))
				{
					throw ExceptionBuilder.CreateException(Resources.INVALID_DAYSECOND_INTERVAL_FORMAT, source_str);
				}
			}
			else
			{
				String str1 = str_sec.Substring(0, separator);
				String str2 = str_sec.Substring(separator + 1);
				String str3 = "";
				// The fraction digits are fitted to targetMetadata.Precision, so v5 counts units
				// of 10^-precision seconds. With precision 3, ".5" becomes "500" and ".12345"
				// keeps "123" while "45" is held back as str3.
				if (str2.Length > targetMetadata.Precision)
				{
					str3 = str2.Substring((int)targetMetadata.Precision);
					str2 = str2.Substring(0, (int)targetMetadata.Precision);
				}
				else if (str2.Length < targetMetadata.Precision)
				{
					str2 = str2.PadRight((int)targetMetadata.Precision, '0');
				}

				if (!UInt32.TryParse(str1, out v4) || !UInt32.TryParse(str2, out v5))
				{
					throw ExceptionBuilder.CreateException(Resources.INVALID_SECOND_INTERVAL_FORMAT, source_str);
				}

				// Extra fraction digits only decide the warning: nonzero ones post it. They never
				// round the stored fraction.
				if (0 < str3.Length)
				{
					int v;
					// A tail that Int32 cannot parse, such as ten nines or any non-digit, is
					// treated like a nonzero tail.
					if (!Int32.TryParse(str3, out v) || 0 != v)
					{
						// Both a warning code and an error code are passed along with both
						// metadata, and PostWarningOrError decides which one is raised.
						PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC, source_str, Resources.TYPE_SECOND);
					}
				}
			}

			DSITimeSpan span = new DSITimeSpan((uint)Math.Abs(v1), v2, v3, v4, v5);
			span.IsNegative = source_str.StartsWith("-");

			CheckLeadingDay(span, targetMetadata);

			return span;
		}
		/// <summary>
		/// Unlike the interval parsers, this applies no Trim and builds no ExceptionBuilder error.
		/// Malformed text raises whatever the Guid constructor throws.
		/// </summary>
		private static Object StringToGuid(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			return new Guid((String)source);
		}
		private static Object StringToHourInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();

			long sl;
			if (!Int64.TryParse(source_str, out sl))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_HOUR_INTERVAL_FORMAT, source_str);
			}

			// The magnitude goes in the second slot of the two-argument DSITimeSpan, the hour
			// position used by StringToDayToHourInterval.
			DSITimeSpan span = new DSITimeSpan(0, (uint)Math.Abs(sl));
			if (sl < 0) { span.IsNegative = true; }

			CheckLeadingHour(span, targetMetadata);

			return span;
		}
		/// <summary>
		/// Expects "H:M", such as "-1:30" for 1 hour and 30 minutes, negative. The minute part is
		/// unsigned.
		/// </summary>
		private static Object StringToHourToMinuteInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();
			int firstColon = source_str.IndexOf(':');

			long v1 = 0;
			uint v2 = 0;
			if ((-1 == firstColon) || !Int64.TryParse(source_str.Substring(0, firstColon), out v1) || !UInt32.TryParse(source_str.Substring(firstColon + 1), out v2))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_HOURMINUTE_INTERVAL_FORMAT, source_str);
			}

			// The four-argument DSITimeSpan takes hours, minutes, seconds and fraction in that
			// order, matching the other hour-, minute- and second-based parsers here.
			DSITimeSpan span = new DSITimeSpan((uint)Math.Abs(v1), v2, 0, 0);
			span.IsNegative = source_str.StartsWith("-");

			CheckLeadingHour(span, targetMetadata);

			return span;
		}
		/// <summary>
		/// Expects "H:M:S" with an optional fraction after the seconds.
		/// </summary>
		private static Object StringToHourToSecondInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();
			int firstColon = source_str.IndexOf(':');
			int secondColon = source_str.IndexOf(':', firstColon + 1);

			long v1 = 0;
			uint v2 = 0;
			uint v3 = 0;
			uint v4 = 0;
			if ((-1 == firstColon) || (-1 == secondColon) ||
				!Int64.TryParse(source_str.Substring(0, firstColon), out v1) ||
				!UInt32.TryParse(source_str.Substring(firstColon + 1, secondColon - firstColon - 1), out v2))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_HOURSECOND_INTERVAL_FORMAT, source_str);
			}

			String str_sec = source_str.Substring(secondColon + 1);
			int separator = str_sec.IndexOf('.');
			if (-1 == separator)
			{
				if (!UInt32.TryParse(str_sec, out v3))
				{
					throw ExceptionBuilder.CreateException(Resources.INVALID_DAYSECOND_INTERVAL_FORMAT, source_str);
				}
			}
			else
			{
				String str1 = str_sec.Substring(0, separator);
				String str2 = str_sec.Substring(separator + 1);
				String str3 = "";
				// The fraction is fitted to the precision as in StringToDayToSecondInterval, so v4
				// holds units of 10^-precision seconds.
				if (str2.Length > targetMetadata.Precision)
				{
					str3 = str2.Substring((int)targetMetadata.Precision);
					str2 = str2.Substring(0, (int)targetMetadata.Precision);
				}
				else if (str2.Length < targetMetadata.Precision)
				{
					str2 = str2.PadRight((int)targetMetadata.Precision, '0');
				}

				if (!UInt32.TryParse(str1, out v3) || !UInt32.TryParse(str2, out v4))
				{
					throw ExceptionBuilder.CreateException(Resources.INVALID_SECOND_INTERVAL_FORMAT, source_str);
				}

				if (0 < str3.Length)
				{
					int v;
					if (!Int32.TryParse(str3, out v) || 0 != v)
					{
						PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC, source_str, Resources.TYPE_SECOND);
					}
				}
			}

			DSITimeSpan span = new DSITimeSpan((uint)Math.Abs(v1), v2, v3, v4);
			// The sign is again read from the text rather than from v1, so a negative zero hour
			// keeps its sign.
			span.IsNegative = source_str.StartsWith("-");

			CheckLeadingHour(span, targetMetadata);

			return span;
		}
		private static Object StringToMinuteInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();

			long sl;
			if (!Int64.TryParse(source_str, out sl))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_MINUTE_INTERVAL_FORMAT, source_str);
			}

			// A pure minute count goes in the minute slot, with no hours, seconds or fraction.
			DSITimeSpan span = new DSITimeSpan(0, (uint)Math.Abs(sl), 0, 0);
			if (sl < 0) { span.IsNegative = true; }

			CheckLeadingMinute(span, targetMetadata);

			return span;
		}
		/// <summary>
		/// Expects "M:S" with an optional fraction; for example, "90:05.25" with precision 2 gives
		/// 90 minutes, 5 seconds and fraction 25.
		/// </summary>
		private static Object StringToMinuteToSecondInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();
			int firstColon = source_str.IndexOf(':');

			long v1 = 0;
			uint v2 = 0;
			uint v3 = 0;
			if ((-1 == firstColon) || !Int64.TryParse(source_str.Substring(0, firstColon), out v1))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_MINUTESECOND_INTERVAL_FORMAT, source_str);
			}

			String str_sec = source_str.Substring(firstColon + 1);
			int separator = str_sec.IndexOf('.');
			// Without a point, the whole seconds field must be an unsigned integer and the
			// fraction stays 0.
			if (-1 == separator)
			{
				if (!UInt32.TryParse(str_sec, out v2))
				{
					throw ExceptionBuilder.CreateException(Resources.INVALID_DAYSECOND_INTERVAL_FORMAT, source_str);
				}
			}
			else
			{
				String str1 = str_sec.Substring(0, separator);
				String str2 = str_sec.Substring(separator + 1);
				String str3 = "";
				if (str2.Length > targetMetadata.Precision)
				{
					str3 = str2.Substring((int)targetMetadata.Precision);
					str2 = str2.Substring(0, (int)targetMetadata.Precision);
				}
				else if (str2.Length < targetMetadata.Precision)
				{
					str2 = str2.PadRight((int)targetMetadata.Precision, '0');
				}

				if (!UInt32.TryParse(str1, out v2) || !UInt32.TryParse(str2, out v3))
				{
					throw ExceptionBuilder.CreateException(Resources.INVALID_SECOND_INTERVAL_FORMAT, source_str);
				}

				if (0 < str3.Length)
				{
					int v;
					if (!Int32.TryParse(str3, out v) || 0 != v)
					{
						PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC, source_str, Resources.TYPE_SECOND);
					}
				}
			}

			DSITimeSpan span = new DSITimeSpan(0, (uint)Math.Abs(v1), v2, v3);
			span.IsNegative = source_str.StartsWith("-");

			CheckLeadingMinute(span, targetMetadata);

			return span;
		}
		/// <summary>
		/// Accepts one signed whole number of months.
		/// </summary>
		private static Object StringToMonthInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();

			long month;
			if (!Int64.TryParse(source_str, out month))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_MONTH_INTERVAL_FORMAT, source_str);
			}
			// DSIMonthSpan takes years then months, so the month count goes in the second slot
			// with zero years.
			DSIMonthSpan span = new DSIMonthSpan(0, (uint)Math.Abs(month));
			if (month < 0) { span.IsNegative = true; }

			CheckLeadingMonth(span, targetMetadata);

			return span;
		}
		/// <summary>
		/// Accepts "S" or "S.F". The seconds are parsed as Int64 so a sign is allowed there, and
		/// usec stays 0 when there is no point.
		/// </summary>
		private static Object StringToSecondInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			long second = 0;
			uint usec = 0;

			String str = ((String)source).Trim();
			int separator = str.IndexOf(".");
			if (-1 != separator)
			{
				String str1 = str.Substring(0, separator);
				String str2 = str.Substring(separator + 1);
				String str3 = "";
				if (str2.Length > targetMetadata.Precision)
				{
					str3 = str2.Substring((int)targetMetadata.Precision);
					str2 = str2.Substring(0, (int)targetMetadata.Precision);
				}
				else if (str2.Length < targetMetadata.Precision)
				{
					str2 = str2.PadRight((int)targetMetadata.Precision, '0');
				}

				// With precision 6, "-1.5" gives second -1 and usec 500000, and the magnitude 1 is
				// stored below.
				if (!Int64.TryParse(str1, out second) || !UInt32.TryParse(str2, out usec))
				{
					throw ExceptionBuilder.CreateException(Resources.INVALID_SECOND_INTERVAL_FORMAT, str);
				}
				if (0 < str3.Length)
				{
					int v;
					if (!Int32.TryParse(str3, out v) || 0 != v)
					{
						PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC, str, Resources.TYPE_SECOND);
					}
				}
			}
			else if (!Int64.TryParse(str, out second))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_SECOND_INTERVAL_FORMAT, str);
			}

			DSITimeSpan span = new DSITimeSpan(0, 0, (uint)Math.Abs(second), usec);
			// The sign is taken from the text because "-0.5" parses second as 0, and that value
			// alone would lose the sign.
			span.IsNegative = str.StartsWith("-");

			CheckLeadingSecond(span, targetMetadata);

			return span;
		}
		private static Object StringToYearInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();

			long sl;
			if (!Int64.TryParse(source_str, out sl))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_YEAR_INTERVAL_FORMAT, source_str);
			}

			// Unlike the month parser, the magnitude goes in the year slot here.
			DSIMonthSpan span = new DSIMonthSpan((uint)Math.Abs(sl), 0);
			if (sl < 0) { span.IsNegative = true; }

			CheckLeadingYear(span, targetMetadata);

			return span;
		}
		private static Object StringToYearToMonthInterval(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			// Expects "Y-MM", such as "-2-06" for 2 years and 6 months, negative.
			String source_str = ((String)source).Trim();
			// The search starts at index 1 so a leading minus sign is skipped; in "-2-06" the
			// separator is found at index 2.
			int separator = source_str.IndexOf('-', 1);

			// second index of '-' seperator should fallow 2 digits string of months number
			if ((-1 == separator) || (source_str.Length - separator != 3))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_YEARMONTH_INTERVAL_FORMAT, source_str);
			}

			long v1 = 0;
			uint v2 = 0;
			// The year may be signed, and the two month characters are parsed unsigned.
			if ((-1 == separator) || !Int64.TryParse(source_str.Substring(0, separator), out v1) || !UInt32.TryParse(source_str.Substring(separator + 1), out v2))
			{
				throw ExceptionBuilder.CreateException(Resources.INVALID_YEARMONTH_INTERVAL_FORMAT, source_str);
			}

			DSIMonthSpan span = new DSIMonthSpan((uint)Math.Abs(v1), v2);
			span.IsNegative = source_str.StartsWith("-");

			CheckLeadingYear(span, targetMetadata);

			return span;
		}

		////////////////////////////////////////////////////////////////////////////
		// 
		// Temporal conversions
		//
		private static Object TimeToString(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			DateTime time = (DateTime)source;
			// With precision 0, the result is plain "HH:mm:ss" with no fraction.
			if (0 == sourceMetadata.Precision)
			{
				return String.Format("{0:00}:{1:00}:{2:00}", time.Hour, time.Minute, time.Second);
			}
			// For precision 3 this builds "{0:00}:{1:00}:{2:00}.{3,-3:000}". The custom "000"
			// format zero-pads the fraction on the left to the precision width, and the -3
			// alignment pads on the right if the number is wider.
			StringBuilder sb = new StringBuilder("{0:00}:{1:00}:{2:00}.{3,-");
			sb.Append(sourceMetadata.Precision);
			sb.Append(":");
			sb.Append(new String('0', sourceMetadata.Precision));
			sb.Append("}");

			// Ticks are 100-nanosecond units, so the remainder after 10,000,000 is the sub-second
			// part as seven digits, and the correction keeps t in [0, 10^7).
			long t = time.Ticks % 10000000;
			if (0 > t) { t += 10000000; }
			long ts;
			// Above precision 7 the digits are scaled up; precision 9 multiplies by 100. Adding
			// 0.1 before the uint cast keeps a Math.Pow result just under a whole power from being
			// cut down by one.
			if (sourceMetadata.Precision > 7)
			{
				ts = t * (uint)(0.1 + Math.Pow(10.0, sourceMetadata.Precision - 7));
			}
			else if (sourceMetadata.Precision < 7)
			{
				// Below precision 7 the extra digits are divided away. With precision 3 and t =
				// 1,234,567, div is 10,000 and ts is 123; since 123 × 10,000 differs from t,
				// truncation is reported.
				uint div = (uint)(0.1 + Math.Pow(10.0, 7 - sourceMetadata.Precision));
				ts = t / div;
				if (ts * div != t)
				{
					PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC, time.ToString("hh:mm:ss.fffffff"), Resources.TYPE_STRING);
				}
			}
			else
			{
				ts = t;
			}

			return String.Format(sb.ToString(), time.Hour, time.Minute, time.Second, ts);
		}
		/// <summary>
		/// DateTimeOffset(DateTime) takes its offset from the value's Kind: zero for Utc, and the
		/// local zone's offset for Local or Unspecified.
		/// </summary>
		private static Object TimeToDateTimeOffset(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			// we do not have timezone correction in column, pass the time as is..
			return new DateTimeOffset((DateTime)source);
		}
		private static Object TimeToTimestamp(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			DateTime time = (DateTime)source;
			// Only the time of day is kept and placed on the current local date, so the result
			// depends on the clock at call time.
			return DateTime.Today.Add(time.TimeOfDay);
		}
		private static Object StringToTime(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			String source_str = ((String)source).Trim();

			int precision;
			String source_str_modified, fragments_str;
			// TrimDateTimeString, given the target metadata, returns the precision to use, the
			// text to parse, and the fraction digits that were cut from it.
			TrimDateTimeString(targetMetadata, source_str, true, out precision, out source_str_modified, out fragments_str);

			StringBuilder formatTemplate = new StringBuilder("HH:mm:ss");
			if (0 != precision)
			{
				// Each F is an optional fraction digit, so with precision 3 the template
				// "HH:mm:ss.FFF" also accepts fewer digits or none.
				String p = "." + new String('F', precision);
				formatTemplate.Append(p);
			}

			ulong tq = 0;
			// When the cut digits are not a plain unsigned integer, the full text is parsed and
			// the result discarded, so that call only matters for the exception it may throw. A
			// null provider makes ParseExact use the current culture.
			if ((0 < fragments_str.Length) && !UInt64.TryParse(fragments_str, out tq))
			{
				DateTime.ParseExact(source_str, formatTemplate.ToString(), null);
			}

			DateTime t = DateTime.ParseExact(source_str_modified, formatTemplate.ToString(), null);
			// A nonzero cut fraction goes straight to PostWarning, so this path only warns and
			// never raises the error variant.
			if (0 != tq)
			{
				ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_TIME);
			}

			return t;
		}

		private static Object TimestampToString(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			DateTime tsptz = (DateTime)source;
			// Mirrors TimeToString with a "yyyy-MM-dd " date prefix, and the year is zero-padded
			// to four digits.
			if (0 == sourceMetadata.Precision)
			{
				return String.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", tsptz.Year, tsptz.Month, tsptz.Day, tsptz.Hour, tsptz.Minute, tsptz.Second);
			}
			StringBuilder sb = new StringBuilder("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}.{6,-");
			sb.Append(sourceMetadata.Precision);
			sb.Append(":");
			sb.Append(new String('0', sourceMetadata.Precision));
			sb.Append("}");

			// The fraction digits are scaled and truncation is reported exactly as in
			// TimeToString; for example, precision 6 divides by 10, and a nonzero last tick digit
			// posts the report.
			long t = tsptz.Ticks % 10000000;
			if (0 > t) { t += 10000000; }
			long ts;
			if (sourceMetadata.Precision > 7)
			{
				ts = t * (uint)(0.1 + Math.Pow(10.0, sourceMetadata.Precision - 7));
			}
			else if (sourceMetadata.Precision < 7)
			{
				uint div = (uint)(0.1 + Math.Pow(10.0, 7 - sourceMetadata.Precision));
				ts = t / div;
				if (ts * div != t)
				{
					PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC, tsptz.ToString("yyyy-MM-dd hh:mm:ss.fffffff"), Resources.TYPE_STRING);
				}
			}
			else
			{
				ts = t;
			}

			return String.Format(sb.ToString(), tsptz.Year, tsptz.Month, tsptz.Day, tsptz.Hour, tsptz.Minute, tsptz.Second, ts);
		}
		private static Object TimestampToDate(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			DateTime tsptz = (DateTime)source;
			// The three-argument constructor keeps only the calendar date and gives an Unspecified
			// Kind.
			DateTime d = new DateTime(tsptz.Year, tsptz.Month, tsptz.Day);
			// The test looks only at hour, minute, second and millisecond, so a value whose only
			// nonzero part is below a millisecond posts nothing.
			if ((0 != tsptz.Hour) || (0 != tsptz.Minute) || (0 != tsptz.Second) || (0 != tsptz.Millisecond))
			{
				PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC, tsptz.ToString("yyyy-MM-dd hh:mm:ss.fffffff"), Resources.TYPE_DATE);
			}
			return d;
		}
		private static Object TimestampToTime(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			DateTime time = (DateTime)source;

			// The base is today's local date at midnight, read from DateTime.Now three times, and
			// the source's date part is dropped.
			DateTime t = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
			long ticks = time.TimeOfDay.Ticks;

			// The fraction is trimmed only when the target keeps fewer than seven digits and fewer
			// than the source. With target precision 3 the modulus is 10^4 ticks, so a time of day
			// ending in 4567 ticks loses those ticks and posts a warning.
			if ((7 > targetMetadata.Precision) && (targetMetadata.Precision < sourceMetadata.Precision))
			{
				long fragment = ticks % (long)Math.Pow(10.0, 7 - targetMetadata.Precision);
				if (0 != fragment)
				{
					ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, time.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF"), Resources.TYPE_TIME);
					ticks -= fragment;
				}
			}
			t = t.AddTicks(ticks);

			return t;
		}
		private static Object TimestampToDateTimeOffset(Object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
		{
			// The offset follows the source's Kind as in TimeToDateTimeOffset, and no zone
			// correction is applied.
			return new DateTimeOffset((DateTime)source);
		}
	}
}
