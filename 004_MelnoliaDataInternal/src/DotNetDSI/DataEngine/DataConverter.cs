/*
 * Converts interval values (year, month, year-to-month, day, day-to-hour, day-to-minute and
 * day-to-second) into signed and unsigned integers, decimals, strings and other interval kinds.
 * Every converter unboxes the source as a DSIMonthSpan or DSITimeSpan, builds the result, and
 * copies the separate IsNegative flag across, so magnitudes and sign travel apart. Narrowing
 * converters report dropped lower fields through PostWarningOrError. Widening interval converters
 * fold higher fields into the leading field and then check it against the target's leading
 * precision, throwing an interval-overflow exception when it has too many digits. String
 * converters build a composite format string whose zero padding depends on PadLeadingIntervalField
 * and the source precision.
 */
using System;
using System.Text;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Handles conversions between ODBC data types and VES data types.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public partial class DataConverter
    {
        /// <summary>
        /// Jagged array of ConvertDelegate entries. The converters below all share one signature:
        /// boxed source value, source metadata, target metadata and warning listener, returning the
        /// converted value boxed as object.
        /// </summary>
        private ConvertDelegate[][] m_Conversions;

        #region Timespan checking

        /// <summary>
        /// Throws an interval-overflow exception when the day count has more digits than the
        /// leading precision allows. Precision 2 gives a limit of 10^2 = 100, so 99 passes and 100
        /// throws. Only the magnitude is tested, since the sign lives in IsNegative.
        /// </summary>
        private static void CheckLeadingDay(DSITimeSpan timeSpan, TypeMetadata metadata)
        {
            if (timeSpan.Day >= Math.Pow(10, (int)metadata.LengthOrIntervalPrecision)) throw ExceptionBuilder.CreateException(ErrorCode.DIAG_INTERVAL_OVERFLOW, Resources.INTERVAL_FIELD_OVERFLOW, metadata.TypeName, metadata.LengthOrIntervalPrecision.ToString());
        }

        /// <summary>
        /// Same digit-count test on the hour field. Callers run it after folding days into hours,
        /// so a 5-day span becomes 120 hours and fails at precision 2.
        /// </summary>
        private static void CheckLeadingHour(DSITimeSpan timeSpan, TypeMetadata metadata)
        {
            if (timeSpan.Hour >= Math.Pow(10, (int)metadata.LengthOrIntervalPrecision)) throw ExceptionBuilder.CreateException(ErrorCode.DIAG_INTERVAL_OVERFLOW, Resources.INTERVAL_FIELD_OVERFLOW, metadata.TypeName, metadata.LengthOrIntervalPrecision.ToString());
        }

        /// <summary>
        /// Same test on the minute field. At precision 0 the limit is 10^0 = 1, so any nonzero
        /// minute total throws.
        /// </summary>
        private static void CheckLeadingMinute(DSITimeSpan timeSpan, TypeMetadata metadata)
        {
            if (timeSpan.Minute >= Math.Pow(10, (int)metadata.LengthOrIntervalPrecision)) throw ExceptionBuilder.CreateException(ErrorCode.DIAG_INTERVAL_OVERFLOW, Resources.INTERVAL_FIELD_OVERFLOW, metadata.Type, metadata.LengthOrIntervalPrecision.ToString());
        }

        /// <summary>
        /// Same test on the second field. Callers run it after whole days, hours and minutes have
        /// been converted into seconds.
        /// </summary>
        private static void CheckLeadingSecond(DSITimeSpan timeSpan, TypeMetadata metadata)
        {
            if (timeSpan.Second >= Math.Pow(10, (int)metadata.LengthOrIntervalPrecision)) throw ExceptionBuilder.CreateException(ErrorCode.DIAG_INTERVAL_OVERFLOW, Resources.INTERVAL_FIELD_OVERFLOW, metadata.Type, metadata.LengthOrIntervalPrecision.ToString());
        }

        /// <summary>
        /// Same test on the month field. YearToMonthIntervalToMonthInterval calls it after adding
        /// twelve months per year.
        /// </summary>
        private static void CheckLeadingMonth(DSIMonthSpan monthSpan, TypeMetadata metadata)
        {
            if (monthSpan.Month >= Math.Pow(10, (int)metadata.LengthOrIntervalPrecision)) throw ExceptionBuilder.CreateException(ErrorCode.DIAG_INTERVAL_OVERFLOW, Resources.INTERVAL_FIELD_OVERFLOW, metadata.Type, metadata.LengthOrIntervalPrecision.ToString());
        }

        /// <summary>
        /// Same test on the year field of a month-based span.
        /// </summary>
        private static void CheckLeadingYear(DSIMonthSpan monthSpan, TypeMetadata metadata)
        {
            if (monthSpan.Year >= Math.Pow(10, (int)metadata.LengthOrIntervalPrecision)) throw ExceptionBuilder.CreateException(ErrorCode.DIAG_INTERVAL_OVERFLOW, Resources.INTERVAL_FIELD_OVERFLOW, metadata.Type, metadata.LengthOrIntervalPrecision.ToString());
        }

        #endregion

        #region Year Interval conversions

        /// <summary>
        /// Applies the sign flag by casting the year to long before negating, so the negation is
        /// done in signed 64-bit arithmetic. A negative span of 5 years gives -5m.
        /// </summary>
        private static object YearIntervalToDecimal(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToDecimal(-(long)interval.Year);
            else return System.Convert.ToDecimal(interval.Year);
        }

        /// <summary>
        /// Convert.ToSByte throws OverflowException outside -128..127, so a year count of 200 fails
        /// here rather than wrapping.
        /// </summary>
        private static object YearIntervalToSInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToSByte(-(long)interval.Year);
            else return System.Convert.ToSByte(interval.Year);
        }

        /// <summary>
        /// A negative span with a nonzero year yields a negative long, which Convert.ToByte rejects
        /// with OverflowException. A negative span of zero years converts to 0.
        /// </summary>
        private static object YearIntervalToUInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToByte(-(long)interval.Year);
            else return System.Convert.ToByte(interval.Year);
        }

        /// <summary>
        /// As for the other integer targets, range failures come from System.Convert as
        /// OverflowException and not as an interval-overflow diagnostic.
        /// </summary>
        private static object YearIntervalToSInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToInt16(-(long)interval.Year);
            else return System.Convert.ToInt16(interval.Year);
        }

        private static object YearIntervalToUInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToUInt16(-(long)interval.Year);
            else return System.Convert.ToUInt16(interval.Year);
        }

        private static object YearIntervalToSInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToInt32(-(long)interval.Year);
            else return System.Convert.ToInt32(interval.Year);
        }

        /// <summary>
        /// Unsigned target: negative nonzero years throw OverflowException, and positive years pass
        /// unchanged.
        /// </summary>
        private static object YearIntervalToUInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToUInt32(-(long)interval.Year);
            else return System.Convert.ToUInt32(interval.Year);
        }

        private static object YearIntervalToSInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToInt64(-(long)interval.Year);
            else return System.Convert.ToInt64(interval.Year);
        }

        /// <summary>
        /// Unsigned 64-bit target: any negative nonzero year throws, because Convert.ToUInt64
        /// rejects negative longs.
        /// </summary>
        private static object YearIntervalToUInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToUInt64(-(long)interval.Year);
            else return System.Convert.ToUInt64(interval.Year);
        }

        /// <summary>
        /// Expresses the year count as months, twelve per year, and copies the sign. A span of 3
        /// years becomes 36 months.
        /// </summary>
        private static object YearIntervalToMonthInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan y = (DSIMonthSpan)source;
            DSIMonthSpan m = new DSIMonthSpan(0, y.Year * 12);

            m.IsNegative = y.IsNegative;
            return m;
        }

        /// <summary>
        /// Formats the year as text, for example "-05" for a negative 5-year span at precision 2
        /// with padding on, or "-5" with padding off.
        /// </summary>
        private static object YearIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;

            // The minus sign is written as literal text in front of the placeholder because the
            // year field holds only the magnitude.
            StringBuilder format = new StringBuilder((interval.IsNegative ? "-{0:" : "{0:"));
            if (PadLeadingIntervalField)
            {
                // Padding width equals the source's leading precision. The custom "0" specifier
                // pads to at least that many digits but never truncates, so 123 at precision 2
                // still prints "123". A precision of 0 leaves "{0:}", which falls back to default
                // formatting.
                format.Append(new string('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                // Without padding, the value is printed with at least one digit and no leading
                // zeros.
                format.Append("0");
            }
            format.Append("}");

            return string.Format(format.ToString(), interval.Year);
        }

        #endregion

        #region Year To Month Interval conversions

        /// <summary>
        /// Keeps only the year part. A nonzero month is lost, so it is reported through
        /// PostWarningOrError with both a fractional-truncation warning code and an
        /// interval-overflow error code. If that call returns, the truncated span is still
        /// returned.
        /// </summary>
        private static object YearToMonthIntervalToYearInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan ym = (DSIMonthSpan)source;
            DSIMonthSpan y = new DSIMonthSpan(ym.Year, 0);

            y.IsNegative = ym.IsNegative;
            
            if (ym.Month != 0) PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            return y;
        }

        /// <summary>
        /// Totals the span in months as Month + Year * 12, so 2 years 5 months becomes 29. The
        /// total is then checked against the target's leading precision before it is returned.
        /// </summary>
        private static object YearToMonthIntervalToMonthInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan ym = (DSIMonthSpan)source;
            DSIMonthSpan m = new DSIMonthSpan(0, ym.Month);

            m.IsNegative = ym.IsNegative;

            // Skipping the addition when Year is zero changes nothing in the result. The sign was
            // already copied, so the total stays a magnitude.
            if (ym.Year != 0) m.Month += ym.Year * 12;
            CheckLeadingMonth(m, targetMetadata);

            return m;
        }

        /// <summary>
        /// Formats as year-month, for example "03-07" for 3 years 7 months at precision 2 with
        /// padding, or "-3-07" unpadded and negative.
        /// </summary>
        private static object YearToMonthIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;

            StringBuilder format = new StringBuilder((interval.IsNegative ? "-{0:" : "{0:"));
            if (PadLeadingIntervalField)
            {
                format.Append(new string('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                format.Append("0");
            }
            // The month is always written with two digits, so 7 becomes "07", and a hyphen
            // separates it from the year.
            format.Append("}-{1:00}");

            return string.Format(format.ToString(), interval.Year, interval.Month);
        }

        #endregion

        #region Month Interval conversions

        /// <summary>
        /// Negates through long when IsNegative is set, so a negative 14-month span yields -14m.
        /// </summary>
        private static object MonthIntervalToDecimal(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToDecimal(-(long)interval.Month);
            else return System.Convert.ToDecimal(interval.Month);
        }

        /// <summary>
        /// Months outside -128..127 make Convert.ToSByte throw OverflowException.
        /// </summary>
        private static object MonthIntervalToSInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToSByte(-(long)interval.Month);
            else return System.Convert.ToSByte(interval.Month);
        }

        /// <summary>
        /// Negative nonzero month counts throw OverflowException in Convert.ToByte. Values above
        /// 255 throw as well.
        /// </summary>
        private static object MonthIntervalToUInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToByte(-(long)interval.Month);
            else return System.Convert.ToByte(interval.Month);
        }

        private static object MonthIntervalToSInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToInt16(-(long)interval.Month);
            else return System.Convert.ToInt16(interval.Month);
        }

        private static object MonthIntervalToUInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToUInt16(-(long)interval.Month);
            else return System.Convert.ToUInt16(interval.Month);
        }

        private static object MonthIntervalToSInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToInt32(-(long)interval.Month);
            else return System.Convert.ToInt32(interval.Month);
        }

        /// <summary>
        /// Unsigned target: the sign flag turns any nonzero month count into a negative long, and
        /// Convert.ToUInt32 rejects it.
        /// </summary>
        private static object MonthIntervalToUInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToUInt32(-(long)interval.Month);
            else return System.Convert.ToUInt32(interval.Month);
        }

        private static object MonthIntervalToSInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToInt64(-(long)interval.Month);
            else return System.Convert.ToInt64(interval.Month);
        }

        private static object MonthIntervalToUInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;
            if (interval.IsNegative) return System.Convert.ToUInt64(-(long)interval.Month);
            else return System.Convert.ToUInt64(interval.Month);
        }

        /// <summary>
        /// Whole years come from integer division by 12. A 30-month span gives 2 years, and the
        /// remainder of 6 is reported as a truncation. A 24-month span gives 2 years with nothing
        /// reported.
        /// </summary>
        private static object MonthIntervalToYearInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan m = (DSIMonthSpan)source;
            DSIMonthSpan y = new DSIMonthSpan(m.Month / 12, 0);

            y.IsNegative = m.IsNegative;

            if ((m.Month % 12) != 0) PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            return y;
        }

        /// <summary>
        /// Splits months into years and remaining months without loss: 30 months becomes 2 years 6
        /// months. Nothing is reported, and no precision check is made.
        /// </summary>
        private static object MonthIntervalToYearToMonthInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan m = (DSIMonthSpan)source;
            DSIMonthSpan ym = new DSIMonthSpan(m.Month / 12, m.Month % 12);

            ym.IsNegative = m.IsNegative;
            return ym;
        }

        /// <summary>
        /// Formats the month count with the same sign prefix and padding rules as the year
        /// formatter. For example, a negative 7-month span at precision 3 with padding gives
        /// "-007".
        /// </summary>
        private static object MonthIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSIMonthSpan interval = (DSIMonthSpan)source;

            StringBuilder format = new StringBuilder((interval.IsNegative ? "-{0:" : "{0:"));
            if (PadLeadingIntervalField)
            {
                format.Append(new string('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                format.Append("0");
            }
            format.Append("}");

            return string.Format(format.ToString(), (long)interval.Month);
        }

        #endregion

        #region Day Interval conversions

        /// <summary>
        /// Applies the sign by negating the day count as a long. A negative 3-day span yields -3m.
        /// </summary>
        private static object DayIntervalToDecimal(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            if (d.IsNegative) return System.Convert.ToDecimal(-(long)d.Day);
            else return System.Convert.ToDecimal(d.Day);
        }

        /// <summary>
        /// Convert.ToSByte throws OverflowException when the signed day count falls outside
        /// -128..127.
        /// </summary>
        private static object DayIntervalToSInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            if (d.IsNegative) return System.Convert.ToSByte(-(long)d.Day);
            else return System.Convert.ToSByte(d.Day);
        }

        /// <summary>
        /// Negative nonzero day counts and counts above 255 throw OverflowException from
        /// Convert.ToByte.
        /// </summary>
        private static object DayIntervalToUInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            if (d.IsNegative) return System.Convert.ToByte(-(long)d.Day);
            else return System.Convert.ToByte(d.Day);
        }

        private static object DayIntervalToSInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            if (d.IsNegative) return System.Convert.ToInt16(-(long)d.Day);
            else return System.Convert.ToInt16(d.Day);
        }

        private static object DayIntervalToUInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            if (d.IsNegative) return System.Convert.ToUInt16(-(long)d.Day);
            else return System.Convert.ToUInt16(d.Day);
        }

        private static object DayIntervalToSInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            if (d.IsNegative) return System.Convert.ToInt32(-(long)d.Day);
            else return System.Convert.ToInt32(d.Day);
        }

        /// <summary>
        /// Unsigned target: only non-negative spans, or negative spans of zero days, convert
        /// without OverflowException.
        /// </summary>
        private static object DayIntervalToUInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            if (d.IsNegative) return System.Convert.ToUInt32(-(long)d.Day);
            else return System.Convert.ToUInt32(d.Day);
        }

        private static object DayIntervalToSInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            if (d.IsNegative) return System.Convert.ToInt64(-(long)d.Day);
            else return System.Convert.ToInt64(d.Day);
        }

        private static object DayIntervalToUInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            if (d.IsNegative) return System.Convert.ToUInt64(-(long)d.Day);
            else return System.Convert.ToUInt64(d.Day);
        }

        /// <summary>
        /// Expresses days as hours, 24 per day, then checks the leading field. Three days become 72
        /// hours, which passes at precision 2, while 5 days (120 hours) throws.
        /// </summary>
        private static object DayIntervalToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            DSITimeSpan h = new DSITimeSpan(0, d.Day * 24);

            h.IsNegative = d.IsNegative;
            CheckLeadingHour(h, targetMetadata);

            return h;
        }

        /// <summary>
        /// Scales days to minutes as Day * 24 * 60. One day becomes 1440 minutes, so the target
        /// needs a leading precision of at least 4 to accept it.
        /// </summary>
        private static object DayIntervalToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            DSITimeSpan m = new DSITimeSpan(0, d.Day * 24 * 60, 0, 0);

            m.IsNegative = d.IsNegative;
            CheckLeadingMinute(m, targetMetadata);

            return m;
        }

        /// <summary>
        /// Scales days to seconds as Day * 24 * 3600. One day becomes 86400 seconds, which passes
        /// at precision 5 (limit 100000) and throws at precision 4.
        /// </summary>
        private static object DayIntervalToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan d = (DSITimeSpan)source;
            DSITimeSpan s = new DSITimeSpan(0, 0, d.Day * 24 * 3600, 0);

            s.IsNegative = d.IsNegative;
            CheckLeadingSecond(s, targetMetadata);

            return s;
        }

        /// <summary>
        /// Formats only the day count, for example "-012" for a negative 12-day span at precision 3
        /// with padding.
        /// </summary>
        private static object DayIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan interval = (DSITimeSpan)source;

            StringBuilder format = new StringBuilder((interval.IsNegative ? "-{0:" : "{0:"));
            if (PadLeadingIntervalField)
            {
                format.Append(new string('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                format.Append("0");
            }
            format.Append("}");

            return string.Format(format.ToString(), interval.Day);
        }

        #endregion

        #region Day To Hour Interval conversions

        /// <summary>
        /// Keeps the days and drops the hours. Any nonzero hour is reported as a truncation through
        /// PostWarningOrError before the day-only span is returned.
        /// </summary>
        private static object DayToHourIntervalToDayInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan dh = (DSITimeSpan)source;
            DSITimeSpan d = new DSITimeSpan(dh.Day, 0);

            d.IsNegative = dh.IsNegative;

            if (dh.Hour != 0) PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            return d;
        }

        /// <summary>
        /// Totals the span in hours as Hour + Day * 24, so 2 days 5 hours becomes 53 hours. The
        /// total is then checked against the target's leading precision.
        /// </summary>
        private static object DayToHourIntervalToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan dh = (DSITimeSpan)source;
            DSITimeSpan h = new DSITimeSpan(0, dh.Hour);

            h.IsNegative = dh.IsNegative;

            if (dh.Day != 0) h.Hour += dh.Day * 24;
            CheckLeadingHour(h, targetMetadata);

            return h;
        }

        /// <summary>
        /// Starts from an all-zero span and accumulates minutes from the day and hour fields: 1 day
        /// 2 hours gives 1440 + 120 = 1560 minutes. The total is checked before it is returned.
        /// </summary>
        private static object DayToHourIntervalToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan dh = (DSITimeSpan)source;
            DSITimeSpan m = new DSITimeSpan(0, 0, 0, 0);

            m.IsNegative = dh.IsNegative;

            if (dh.Day != 0) m.Minute += dh.Day * 24 * 60;
            if (dh.Hour != 0) m.Minute += dh.Hour * 60;
            CheckLeadingMinute(m, targetMetadata);

            return m;
        }

        /// <summary>
        /// Accumulates seconds from the source's day, hour and minute fields: 1 day 1 hour gives
        /// 86400 + 3600 = 90000 seconds. The total is then checked against the target's leading
        /// precision.
        /// </summary>
        private static object DayToHourIntervalToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan dh = (DSITimeSpan)source;
            DSITimeSpan s = new DSITimeSpan(0, 0, 0, 0);

            s.IsNegative = dh.IsNegative;

            if (dh.Day != 0) s.Second += dh.Day * 24 * 3600;
            if (dh.Hour != 0) s.Second += dh.Hour * 3600;
            if (dh.Minute != 0) s.Second += dh.Minute * 60;
            CheckLeadingSecond(s, targetMetadata);

            return s;
        }

        /// <summary>
        /// Formats as "day hour" with a space between them and a two-digit hour, for example "03
        /// 07" at precision 2 with padding.
        /// </summary>
        private static object DayToHourIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan interval = (DSITimeSpan)source;

            StringBuilder format = new StringBuilder((interval.IsNegative ? "-{0:" : "{0:"));
            if (PadLeadingIntervalField)
            {
                format.Append(new string('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                format.Append("0");
            }
            format.Append("} {1:00}");

            return string.Format(format.ToString(), interval.Day, interval.Hour);
        }

        #endregion

        #region Day To Minute Interval conversions

        /// <summary>
        /// Folds days into hours and keeps the minutes. For example, 1 day 2 hours 30 minutes
        /// becomes 26 hours 30 minutes. Only the leading hour field is checked against the target
        /// precision.
        /// </summary>
        private static object DayToMinuteIntervalToHourToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan dm = (DSITimeSpan)source;
            DSITimeSpan hm = new DSITimeSpan(dm.Hour, dm.Minute, 0, 0);

            hm.IsNegative = dm.IsNegative;

            if (dm.Day != 0) hm.Hour += dm.Day * 24;
            CheckLeadingHour(hm, targetMetadata);

            return hm;
        }

        /// <summary>
        /// Keeps only the days. A nonzero hour or minute is reported as a truncation, and the
        /// day-only span is returned afterwards.
        /// </summary>
        private static object DayToMinuteIntervalToDayInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan dm = (DSITimeSpan)source;
            DSITimeSpan d = new DSITimeSpan(dm.Day, 0);

            d.IsNegative = dm.IsNegative;

            if (dm.Hour != 0 || dm.Minute != 0) PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            return d;
        }

        /// <summary>
        /// Keeps day and hour. A nonzero minute is the only loss, and it is reported through
        /// PostWarningOrError.
        /// </summary>
        private static object DayToMinuteIntervalToDayToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan dm = (DSITimeSpan)source;
            DSITimeSpan dh = new DSITimeSpan(dm.Day, dm.Hour);

            dh.IsNegative = dm.IsNegative;

            if (dm.Minute != 0) PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            return dh;
        }

        /// <summary>
        /// Totals hours as Hour + Day * 24 and drops the minutes. For example, 1 day 3 hours 15
        /// minutes becomes 27 hours, and the 15 dropped minutes are reported.
        /// </summary>
        private static object DayToMinuteIntervalToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan dm = (DSITimeSpan)source;
            DSITimeSpan h = new DSITimeSpan(0, dm.Hour);

            h.IsNegative = dm.IsNegative;

            if (dm.Day != 0) h.Hour += dm.Day * 24;
            CheckLeadingHour(h, targetMetadata);

            // Runs after the precision check, so a leading-hour overflow throws before any
            // truncation of minutes is reported.
            if (dm.Minute != 0) PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            return h;
        }

        /// <summary>
        /// Totals minutes as Minute + Day * 1440 + Hour * 60: 1 day 2 hours 3 minutes gives 1563.
        /// The total is then checked against the target's leading precision.
        /// </summary>
        private static object DayToMinuteIntervalToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan dm = (DSITimeSpan)source;
            DSITimeSpan m = new DSITimeSpan(0, dm.Minute, 0, 0);

            m.IsNegative = dm.IsNegative;

            if (dm.Day != 0) m.Minute += dm.Day * 24 * 60;
            if (dm.Hour != 0) m.Minute += dm.Hour * 60;
            CheckLeadingMinute(m, targetMetadata);

            return m;
        }

        /// <summary>
        /// Begins from a default span and adds each field's seconds: 0 days 1 hour 1 minute gives
        /// 3600 + 60 = 3660. The sign is copied before the additions, so the totals stay
        /// magnitudes.
        /// </summary>
        private static object DayToMinuteIntervalToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan dm = (DSITimeSpan)source;
            DSITimeSpan s = new DSITimeSpan();

            s.IsNegative = dm.IsNegative;

            if (dm.Day != 0) s.Second += dm.Day * 24 * 3600;
            if (dm.Hour != 0) s.Second += dm.Hour * 3600;
            if (dm.Minute != 0) s.Second += dm.Minute * 60;
            CheckLeadingSecond(s, targetMetadata);

            return s;
        }

        /// <summary>
        /// Formats as "day hour:minute" with two-digit hour and minute. For example, 4 days 5 hours
        /// 6 minutes prints "4 05:06" when padding is off.
        /// </summary>
        private static object DayToMinuteIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan interval = (DSITimeSpan)source;

            StringBuilder format = new StringBuilder((interval.IsNegative ? "-{0:" : "{0:"));
            if (PadLeadingIntervalField)
            {
                format.Append(new string('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                format.Append("0");
            }
            format.Append("} {1:00}:{2:00}");

            return string.Format(format.ToString(), interval.Day, interval.Hour, interval.Minute);
        }

        #endregion

        #region Day To Second Interval conversions

        /// <summary>
        /// Keeps day and hour. Any nonzero minute, second or fraction counts as lost and is
        /// reported through PostWarningOrError before the narrowed span is returned.
        /// </summary>
        private static object DayToSecondIntervalToDayToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan ds = (DSITimeSpan)source;
            DSITimeSpan dh = new DSITimeSpan(ds.Day, ds.Hour);

            dh.IsNegative = ds.IsNegative;

            if (ds.Minute != 0 || ds.Second != 0 || ds.Fraction != 0) PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            return dh;
        }

        /// <summary>
        /// Keeps day, hour and minute, and zeroes the second and fraction fields. A nonzero second
        /// or fraction in the source is reported as a truncation.
        /// </summary>
        private static object DayToSecondIntervalToDayToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan ds = (DSITimeSpan)source;
            DSITimeSpan dm = new DSITimeSpan(ds.Day, ds.Hour, ds.Minute, 0, 0);

            dm.IsNegative = ds.IsNegative;

            if (ds.Second != 0 || ds.Fraction != 0) PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            return dm;
        }

        /// <summary>
        /// Keeps only the days. Any nonzero hour, minute, second or fraction triggers the
        /// truncation report, so 2 days 0:00:00.0 converts silently and 2 days 0:00:01 does not.
        /// </summary>
        private static object DayToSecondIntervalToDayInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan ds = (DSITimeSpan)source;
            DSITimeSpan d = new DSITimeSpan(ds.Day, 0);

            d.IsNegative = ds.IsNegative;

            if (ds.Hour != 0 || ds.Minute != 0 || ds.Second != 0 || ds.Fraction != 0) PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            return d;
        }
        #endregion
    }
}
