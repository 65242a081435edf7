/*
 * Converts interval values held as DSITimeSpan between the day-to-second, hour, hour-to-minute,
 * hour-to-second and minute shapes, and renders some of them as strings or plain .NET numbers.
 * Every converter takes the boxed source, its metadata, the target metadata and a warning
 * listener, and returns a new boxed value. Fields are treated as magnitudes. Higher units are
 * folded into a leading field by multiplying by 24, 60 or 3600, or a leading count is split with /
 * and %, while the sign travels separately in IsNegative. Non-zero fields the target cannot hold
 * are reported through PostWarningOrError, and enlarged leading fields are passed to a
 * CheckLeading helper.
 */
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    using System;
    using System.Text;
    using Melnolia.Data.Internal.DotNetDSI.Properties;

    public partial class DataConverter
    {
        #region Day-to-Second

        #region DayToSecond to Hour

        /// <summary>
        /// Folds days into hours and keeps only the hour field, dropping minutes, seconds and the
        /// fraction. Example: 2 days 05:30:00 gives Hour = 5 + 2 * 24 = 53, and because Minute is
        /// 30 a FRACTIONAL_TRUNC report is posted.
        /// </summary>
        private static object DayToSecondIntervalToHourInterval(
            object source,
            TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            // The two-argument constructor is used here as (day, hour) with day 0, so the result
            // starts from the source hour. The sign is copied separately because the fields hold
            // magnitudes.
            DSITimeSpan target = new DSITimeSpan(0, src.Hour) { IsNegative = src.IsNegative };

            if (src.Day != 0)
            {
                // Adds the day carry to the hour field. When Day is 0 the guard only skips adding
                // nothing.
                target.Hour += src.Day * 24;
            }

            // Runs after the day carry, so CheckLeadingHour receives the full combined hour count
            // together with targetMetadata.
            CheckLeadingHour(target, targetMetadata);

            // A non-zero value in any of the three discarded fields triggers the report, so a
            // value of exactly whole hours converts silently.
            if (src.Minute != 0 || src.Second != 0 || src.Fraction != 0)
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion DayToSecond to Hour

        #region DayToSecond to HourToMinute

        /// <summary>
        /// Keeps hours and minutes, folds days into hours, and drops seconds and the fraction.
        /// Example: 1 day 02:10:45 becomes 26:10, and the 45 seconds cause a FRACTIONAL_TRUNC
        /// report.
        /// </summary>
        private static object DayToSecondIntervalToHourToMinuteInterval(
            object source,
            TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            // The four-argument constructor is used as (hour, minute, second, fraction), so
            // seconds and fraction start at zero here.
            DSITimeSpan target = new DSITimeSpan(src.Hour, src.Minute, 0, 0) { IsNegative = src.IsNegative };

            if (src.Day != 0)
            {
                target.Hour += src.Day * 24;
            }

            // Checked after the day carry so the leading-field check sees the combined hour count.
            // The minute field is copied unchanged.
            CheckLeadingHour(target, targetMetadata);

            // Check Fractional
            if (src.Second != 0 || src.Fraction != 0)
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion DayToSecond to HourToMinute

        #region DayToSecond to HourToSecond

        /// <summary>
        /// Only moves days into hours and copies every lower field, so no truncation report is
        /// posted. Example: 3 days 04:05:06 becomes 76:05:06 with the same fraction.
        /// </summary>
        private static object DayToSecondIntervalToHourToSecondInterval(
            object source,
            TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Hour, src.Minute, src.Second, src.Fraction) { IsNegative = src.IsNegative };

            if (src.Day != 0)
            {
                target.Hour += src.Day * 24;
            }

            // Only the hour field is checked, since it grows by 24 for each source day.
            CheckLeadingHour(target, targetMetadata);

            // In no case Fractional
            return target;
        }

        #endregion DayToSecond to HourToSecond

        #region DayToSecond to Minute

        /// <summary>
        /// Expresses the whole day, hour and minute part as a single minute count and drops seconds
        /// and the fraction. Example: 1 day 02:15:10 gives 15 + 1440 + 120 = 1575 minutes, with a
        /// report because Second is 10.
        /// </summary>
        private static object DayToSecondIntervalToMinuteInterval(
            object source,
            TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, src.Minute, 0, 0) { IsNegative = src.IsNegative };

            if (src.Day != 0)
            {
                // 24 * 60 = 1440 minutes per day are added for each source day.
                target.Minute += src.Day * 24 * 60;
            }

            if (src.Hour != 0)
            {
                // Both carries feed the same Minute total before the check, so their order does
                // not change the result.
                target.Minute += src.Hour * 60;
            }

            // Receives the finished minute total, so it has to stay after both carries.
            CheckLeadingMinute(target, targetMetadata);

            // Check Fractional
            if (src.Second != 0 || src.Fraction != 0)
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion DayToSecond to Minute

        #region DayToSecond to MinuteToSecond

        /// <summary>
        /// Uses the same minute folding as the minute-only converter, but copies seconds and the
        /// fraction, so nothing is reported. Example: 0 days 02:03:04 becomes 123:04 with the
        /// fraction carried over.
        /// </summary>
        private static object DayToSecondIntervalToMinuteToSecondInterval(
            object source,
            TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, src.Minute, src.Second, src.Fraction) { IsNegative = src.IsNegative };

            if (src.Day != 0)
            {
                target.Minute += src.Day * 24 * 60;
            }

            if (src.Hour != 0)
            {
                target.Minute += src.Hour * 60;
            }

            // Only the leading minute count can exceed its source size, so it is the only field
            // checked.
            CheckLeadingMinute(target, targetMetadata);

            // In no case Fractional
            return target;
        }

        #endregion DayToSecond to MinuteToSecond

        #region DayToSecond to Second

        /// <summary>
        /// Folds days, hours and minutes into the second field and keeps the fraction, so no
        /// precision is dropped. Example: 1 day 01:01:01 gives 1 + 86400 + 3600 + 60 = 90061
        /// seconds.
        /// </summary>
        private static object DayToSecondIntervalToSecondInterval(
            object source,
            TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, 0, src.Second, src.Fraction) { IsNegative = src.IsNegative };

            if (src.Day != 0)
            {
                // 24 * 3600 = 86400 seconds are added for each source day.
                target.Second += src.Day * 24 * 3600;
            }

            if (src.Hour != 0)
            {
                target.Second += src.Hour * 3600;
            }

            if (src.Minute != 0)
            {
                target.Second += src.Minute * 60;
            }

            // Checked once, after all three carries have been added.
            CheckLeadingSecond(target, targetMetadata);

            // In no case Fractional
            return target;
        }

        #endregion DayToSecond to Second

        #region DayToSecond to String

        /// <summary>
        /// Builds a .NET composite format string and formats all fields in one call. Example:
        /// negative, padding on, LengthOrIntervalPrecision 3 and Precision 6 give "-{0:000}
        /// {1:00}:{2:00}:{3:00}.{4:000000}", so 5 days 03:07:09 with Fraction 42 prints as -005
        /// 03:07:09.000042.
        /// </summary>
        private static object DayToSecondIntervalToString(
            object source,
            TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            // The minus sign is written as a literal ahead of the day placeholder because the day
            // field itself is a magnitude.
            StringBuilder day2ndToStringformat = new StringBuilder(src.IsNegative ? "-{0:" : "{0:");

            // PadLeadingIntervalField is a static setting read by every string converter in this
            // class. When it is set, the leading field is zero-padded to the source's
            // LengthOrIntervalPrecision digits.
            if (DataConverter.PadLeadingIntervalField)
            {
                day2ndToStringformat.Append(new string('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                // Without padding, the custom format 0 prints the leading field with at least one
                // digit and no leading zeros.
                day2ndToStringformat.Append("0");
            }

            day2ndToStringformat.Append("} {1:00}:{2:00}:{3:00}.{4:");
            // The fraction is printed as an integer zero-padded to sourceMetadata.Precision
            // digits. For example, a Fraction of 42 with Precision 6 prints as 000042.
            day2ndToStringformat.Append(new string('0', (int)sourceMetadata.Precision));
            day2ndToStringformat.Append("}");

            // The argument order must match placeholders 0 to 4: day, hour, minute, second,
            // fraction.
            return string.Format(day2ndToStringformat.ToString(), src.Day, src.Hour, src.Minute, src.Second, src.Fraction);
        }

        #endregion DayToSecond to String

        #endregion Day-to-Second

        #region Hour

        #region Hour to Decimal, Int, Float

        /// <summary>
        /// Returns the hour count as a signed decimal, negating it when IsNegative is set, so a
        /// negative 5-hour interval gives -5.
        /// </summary>
        private static object HourIntervalToDecimal(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToDecimal(-src.Hour);
            }
            else
            {
                return System.Convert.ToDecimal(src.Hour);
            }
        }

        /// <summary>
        /// The numeric converters below follow the same pattern. The magnitude is negated for
        /// negative intervals and passed to System.Convert, which throws OverflowException when the
        /// signed value is outside the target range. For SByte that range is -128 to 127, so 200
        /// hours fails.
        /// </summary>
        private static object HourIntervalToSInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToSByte(-src.Hour);
            }
            else
            {
                return System.Convert.ToSByte(src.Hour);
            }
        }

        /// <summary>
        /// For unsigned targets, a negative interval with a non-zero hour produces a negative
        /// argument, which System.Convert rejects with OverflowException. Positive hours from 0 to
        /// 255 convert.
        /// </summary>
        private static object HourIntervalToUInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToByte(-src.Hour);
            }
            else
            {
                return System.Convert.ToByte(src.Hour);
            }
        }

        /// <summary>
        /// Results must fall in -32768 to 32767, otherwise System.Convert throws OverflowException.
        /// </summary>
        private static object HourIntervalToSInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToInt16(-src.Hour);
            }
            else
            {
                return System.Convert.ToInt16(src.Hour);
            }
        }

        /// <summary>
        /// Only 0 to 65535 converts, so any negative interval with a non-zero hour makes
        /// System.Convert throw.
        /// </summary>
        private static object HourIntervalToUInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToUInt16(-src.Hour);
            }
            else
            {
                return System.Convert.ToUInt16(src.Hour);
            }
        }

        /// <summary>
        /// Negation happens before conversion, so the sign of the Int32 result follows IsNegative.
        /// </summary>
        private static object HourIntervalToSInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToInt32(-src.Hour);
            }
            else
            {
                return System.Convert.ToInt32(src.Hour);
            }
        }

        private static object HourIntervalToUInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToUInt32(-src.Hour);
            }
            else
            {
                return System.Convert.ToUInt32(src.Hour);
            }
        }

        private static object HourIntervalToSInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToInt64(-src.Hour);
            }
            else
            {
                return System.Convert.ToInt64(src.Hour);
            }
        }

        /// <summary>
        /// As with the other unsigned targets, only non-negative signed values convert, and a
        /// negative non-zero hour count throws OverflowException.
        /// </summary>
        private static object HourIntervalToUInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToUInt64(-src.Hour);
            }
            else
            {
                return System.Convert.ToUInt64(src.Hour);
            }
        }

        #endregion Hour to Decimal, Int, Float

        #region Hour to Day

        /// <summary>
        /// Keeps whole days only. Example: 50 hours gives Day = 50 / 24 = 2, and because 50 % 24 =
        /// 2 hours are dropped a FRACTIONAL_TRUNC report is posted. 48 hours converts to 2 days
        /// silently.
        /// </summary>
        private static object HourIntervalToDayInterval(object source,TypeMetadata sourceMetadata,TypeMetadata targetMetadata,IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Hour / 24, 0) { IsNegative = src.IsNegative };

            if (src.Hour % 24 != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC,ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,sourceMetadata,targetMetadata,warningListener,Resources.FRACTIONAL_TRUNC_NO_VALUE,targetMetadata.Type);
            }

            return target;
        }

        #endregion Hour to Day

        #region Hour to DayToHour

        /// <summary>
        /// Splits the hour count into days and remaining hours, which loses nothing, so no report
        /// is posted. Example: 50 hours becomes 2 days 2 hours.
        /// </summary>
        private static object HourIntervalToDayToHourInterval(
            object source,
            TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Hour / 24, src.Hour % 24) { IsNegative = src.IsNegative };

            return target;
        }

        #endregion Hour to DayToHour

        #region Hour to Minute

        /// <summary>
        /// Multiplies hours by 60 into the minute field. No fields are dropped, so only the
        /// leading-minute check applies. Example: 3 hours becomes 180 minutes.
        /// </summary>
        private static object HourIntervalToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, src.Hour * 60, 0, 0) { IsNegative = src.IsNegative };

            // The check receives the value after scaling, for example 180 rather than 3.
            CheckLeadingMinute(target, targetMetadata);
            return target;
        }

        #endregion Hour to Minute

        #region Hour to Second

        /// <summary>
        /// Multiplies hours by 3600 into the second field and sets the fraction to 0. Example: 2
        /// hours becomes 7200 seconds.
        /// </summary>
        private static object HourIntervalToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, 0, src.Hour * 3600, 0) { IsNegative = src.IsNegative };

            // The check receives the scaled second count after multiplication.
            CheckLeadingSecond(target, targetMetadata);
            return target;
        }

        #endregion Hour to Second

        #region Hour to String

        /// <summary>
        /// Formats only the hour field, using the same sign and padding rules as the day-to-second
        /// string. Example: a negative 7 hours with padding and LengthOrIntervalPrecision 2 uses
        /// "-{0:00}" and prints -07.
        /// </summary>
        private static object HourIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            StringBuilder hourToStringformat = new StringBuilder(src.IsNegative ? "-{0:" : "{0:");

            if (DataConverter.PadLeadingIntervalField)
            {
                hourToStringformat.Append(new string('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                hourToStringformat.Append("0");
            }

            hourToStringformat.Append("}");

            return string.Format(hourToStringformat.ToString(), src.Hour);
        }

        #endregion Hour to String

        #endregion Hour

        #region HourToMinute

        #region HourToMinute to Day

        /// <summary>
        /// Keeps whole days from the hour count, and leftover hours or any minutes trigger the
        /// report. Example: 48:30 gives 2 days with a report for the 30 minutes, while 48:00
        /// converts silently.
        /// </summary>
        private static object HourToMinuteIntervalToDayInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Hour / 24, 0) { IsNegative = src.IsNegative };

            if ((src.Hour % 24 != 0) || (src.Minute != 0))
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion HourToMinute to Day

        #region HourToMinute to Hour

        /// <summary>
        /// Copies the hour count unchanged and drops minutes. Example: 5:20 becomes 5 hours with a
        /// report, while 5:00 converts silently.
        /// </summary>
        private static object HourToMinuteIntervalToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, src.Hour) { IsNegative = src.IsNegative };

            if (src.Minute != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC,
                ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                sourceMetadata,
                targetMetadata,
                warningListener,
                Resources.FRACTIONAL_TRUNC_NO_VALUE,
                targetMetadata.Type);
            }

            return target;
        }

        #endregion HourToMinute to Hour

        #region HourToMinute to Minute

        /// <summary>
        /// Converts hours and minutes into a single minute count without loss. Example: 2:15 gives
        /// 15 + 120 = 135 minutes.
        /// </summary>
        private static object HourToMinuteIntervalToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, src.Minute, 0, 0) { IsNegative = src.IsNegative };

            if (src.Hour != 0)
            {
                target.Minute += src.Hour * 60;
            }

            // Checked after the hour carry so the full minute count is seen.
            CheckLeadingMinute(target, targetMetadata);

            return target;
        }

        #endregion HourToMinute to Minute

        #region HourToMinute to Second

        /// <summary>
        /// Accumulates hours and minutes into the second field of a parameterless DSITimeSpan,
        /// reading only Hour and Minute from the source. Example: 1:30 gives 3600 + 1800 = 5400
        /// seconds.
        /// </summary>
        private static object HourToMinuteIntervalToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan() { IsNegative = src.IsNegative };

            if (src.Hour != 0)
            {
                target.Second += src.Hour * 3600;
            }

            if (src.Minute != 0)
            {
                target.Second += src.Minute * 60;
            }

            // Receives the accumulated seconds after both additions.
            CheckLeadingSecond(target, targetMetadata);

            return target;
        }

        #endregion HourToMinute to Second

        #region HourToMinute to DayHour

        /// <summary>
        /// Splits hours into days and hours and drops the minutes. Example: 27:45 becomes 1 day 3
        /// hours, with a report for the 45 minutes.
        /// </summary>
        private static object HourToMinuteIntervalToDayToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Hour / 24, src.Hour % 24) { IsNegative = src.IsNegative };

            if (src.Minute != 0)
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion HourToMinute to DayHour

        #region HourToMinute to DayMinute

        /// <summary>
        /// Splits the hour count into days and hours and copies minutes, so the conversion is
        /// exact. The five-argument constructor is used as (day, hour, minute, second, fraction).
        /// Example: 27:45 becomes 1 day 03:45.
        /// </summary>
        private static object HourToMinuteIntervalToDayToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Hour / 24, src.Hour % 24, src.Minute, 0, 0) { IsNegative = src.IsNegative };

            return target;
        }

        #endregion HourToMinute to DayMinute

        #region HourToMinute to String

        /// <summary>
        /// Prints the hour using the shared sign and padding rule, then the minute as two digits.
        /// Example: with padding off the format is "{0:0}:{1:00}", and 5:07 prints as 5:07.
        /// </summary>
        private static object HourToMinuteIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            StringBuilder hourToStringformat = new StringBuilder(src.IsNegative ? "-{0:" : "{0:");

            if (DataConverter.PadLeadingIntervalField)
            {
                hourToStringformat.Append(new string('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                hourToStringformat.Append("0");
            }

            hourToStringformat.Append("}:{1:00}");

            return string.Format(hourToStringformat.ToString(), src.Hour, src.Minute);
        }

        #endregion HourToMinute to String

        #endregion HourToMinute

        #region HourToSecond

        #region HourToSecond to Day

        /// <summary>
        /// Keeps only whole days, and leftover hours, minutes, seconds or fraction each trigger the
        /// report. Example: 24:00:00 with zero fraction gives 1 day silently, while 24:00:01 gives
        /// 1 day and a report.
        /// </summary>
        private static object HourToSecondIntervalToDayInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Hour / 24, 0) { IsNegative = src.IsNegative };

            if ((src.Hour % 24 != 0) || (src.Minute != 0) || (src.Second != 0) || (src.Fraction != 0))
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion HourToSecond to Day

        #region HourToSecond to Hour

        /// <summary>
        /// Copies the hour count and drops every field below it. Example: 10:00:00 with zero
        /// fraction converts silently, but any non-zero minute, second or fraction is reported.
        /// </summary>
        private static object HourToSecondIntervalToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, src.Hour) { IsNegative = src.IsNegative };

            if (src.Minute != 0 || src.Second != 0 || src.Fraction != 0)
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion HourToSecond to Hour

        #region HourToSecond to Minute

        /// <summary>
        /// Folds hours into minutes and drops seconds and the fraction. Example: 1:05:30 gives 65
        /// minutes and a report for the 30 seconds.
        /// </summary>
        private static object HourToSecondIntervalToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, src.Minute, 0, 0) { IsNegative = src.IsNegative };

            if (src.Hour != 0)
            {
                target.Minute += src.Hour * 60;
            }

            // Checked before the truncation report, once the minute total is complete.
            CheckLeadingMinute(target, targetMetadata);

            if (src.Second != 0 || src.Fraction != 0)
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion HourToSecond to Minute

        #region HourToSecond to Second

        /// <summary>
        /// Folds hours and minutes into seconds and keeps the fraction, so nothing is lost.
        /// Example: 1:01:01 gives 1 + 3600 + 60 = 3661 seconds.
        /// </summary>
        private static object HourToSecondIntervalToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, 0, src.Second, src.Fraction) { IsNegative = src.IsNegative };

            if (src.Hour != 0)
            {
                target.Second += src.Hour * 3600;
            }

            if (src.Minute != 0)
            {
                target.Second += src.Minute * 60;
            }

            // Checked once, after both carries.
            CheckLeadingSecond(target, targetMetadata);
            return target;
        }

        #endregion HourToSecond to Second

        #region HourToSecond to DayHour

        /// <summary>
        /// Splits hours into days and hours and drops minutes, seconds and the fraction. Example:
        /// 30:15:00 becomes 1 day 6 hours, with a report for the 15 minutes.
        /// </summary>
        private static object HourToSecondIntervalToDayToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Hour / 24, src.Hour % 24) { IsNegative = src.IsNegative };

            if ((src.Minute != 0) || (src.Second != 0) || (src.Fraction != 0))
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion HourToSecond to DayHour

        #region HourToSecond to DayMinute

        /// <summary>
        /// Keeps days, hours and minutes and reports any seconds or fraction. Example: 30:15:20
        /// becomes 1 day 06:15 with a report.
        /// </summary>
        private static object HourToSecondIntervalToDayToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Hour / 24, src.Hour % 24, src.Minute, 0, 0) { IsNegative = src.IsNegative };

            if ((src.Second != 0) || (src.Fraction != 0))
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion HourToSecond to DayMinute

        #region HourToSecond to DaySecond

        /// <summary>
        /// Splits the hour count into days and hours and copies the remaining fields, so the result
        /// holds the full source value and nothing is reported. Example: 30:15:20 becomes 1 day
        /// 06:15:20 with the same fraction.
        /// </summary>
        private static object HourToSecondIntervalToDayToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(
                src.Hour / 24,
                src.Hour % 24,
                src.Minute,
                src.Second,
                src.Fraction)
            {
                IsNegative = src.IsNegative
            };

            return target;
        }

        #endregion HourToSecond to DaySecond

        #region HourToSecond to HourMinute

        /// <summary>
        /// Copies hours and minutes and reports any seconds or fraction that are dropped. Example:
        /// 5:10:00 converts silently, while 5:10:01 is reported.
        /// </summary>
        private static object HourToSecondIntervalToHourToMinuteInterval(
            object source,
            TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Hour, src.Minute, 0, 0) { IsNegative = src.IsNegative };

            if (src.Second != 0 || src.Fraction != 0)
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion HourToSecond to HourMinute

        #region HourToSecond to MinuteSecond

        /// <summary>
        /// Folds hours into the minute field and keeps seconds and the fraction. Example: 2:03:04
        /// becomes 123:04 with the fraction unchanged.
        /// </summary>
        private static object HourToSecondIntervalToMinuteToSecondInterval(
            object source,
            TypeMetadata sourceMetadata,
            TypeMetadata targetMetadata,
            IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, src.Minute, src.Second, src.Fraction) { IsNegative = src.IsNegative };

            if (src.Hour != 0)
            {
                target.Minute += src.Hour * 60;
            }

            // Only the minute field grows here, by 60 per source hour.
            CheckLeadingMinute(target, targetMetadata);
            return target;
        }

        #endregion HourToSecond to MinuteSecond

        #region HourToSecond to String

        /// <summary>
        /// Builds "{0:...}:{1:00}:{2:00}.{3:...}", padding the hour by the shared rule and
        /// zero-padding the fraction to sourceMetadata.Precision digits. Example: with padding off
        /// and Precision 3, 4:05:06 with Fraction 7 prints as 4:05:06.007.
        /// </summary>
        private static object HourToSecondIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            StringBuilder hour2ndToStringformat = new StringBuilder(src.IsNegative ? "-{0:" : "{0:");

            if (DataConverter.PadLeadingIntervalField)
            {
                hour2ndToStringformat.Append(new string('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                hour2ndToStringformat.Append("0");
            }

            hour2ndToStringformat.Append("}:{1:00}:{2:00}.{3:");
            hour2ndToStringformat.Append(new string('0', (int)sourceMetadata.Precision));
            hour2ndToStringformat.Append("}");

            return string.Format(hour2ndToStringformat.ToString(), src.Hour, src.Minute, src.Second, src.Fraction);
        }

        #endregion HourToSecond to String

        #endregion HourToSecond

        #region Minute

        #region Minutes to Decimal, Int, Float

        /// <summary>
        /// Returns the minute count as a signed decimal, with IsNegative deciding the sign, so a
        /// negative 90-minute interval gives -90.
        /// </summary>
        private static object MinuteIntervalToDecimal(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToDecimal(-src.Minute);
            }
            else
            {
                return System.Convert.ToDecimal(src.Minute);
            }
        }

        /// <summary>
        /// Follows the hour converters' pattern: negate when negative, then let System.Convert
        /// enforce the range, throwing OverflowException outside -128 to 127.
        /// </summary>
        private static object MinuteIntervalToSInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToSByte(-src.Minute);
            }
            else
            {
                return System.Convert.ToSByte(src.Minute);
            }
        }

        /// <summary>
        /// A negative interval with a non-zero minute count produces a negative argument, which
        /// ToByte rejects. Values from 0 to 255 convert.
        /// </summary>
        private static object MinuteIntervalToUInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToByte(-src.Minute);
            }
            else
            {
                return System.Convert.ToByte(src.Minute);
            }
        }

        private static object MinuteIntervalToSInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToInt16(-src.Minute);
            }
            else
            {
                return System.Convert.ToInt16(src.Minute);
            }
        }

        /// <summary>
        /// Only 0 to 65535 converts, and a negative non-zero minute count throws OverflowException.
        /// </summary>
        private static object MinuteIntervalToUInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToUInt16(-src.Minute);
            }
            else
            {
                return System.Convert.ToUInt16(src.Minute);
            }
        }

        private static object MinuteIntervalToSInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToInt32(-src.Minute);
            }
            else
            {
                return System.Convert.ToInt32(src.Minute);
            }
        }

        /// <summary>
        /// Unsigned target, so only a non-negative signed minute value converts.
        /// </summary>
        private static object MinuteIntervalToUInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToUInt32(-src.Minute);
            }
            else
            {
                return System.Convert.ToUInt32(src.Minute);
            }
        }

        private static object MinuteIntervalToSInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToInt64(-src.Minute);
            }
            else
            {
                return System.Convert.ToInt64(src.Minute);
            }
        }

        private static object MinuteIntervalToUInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;

            if (src.IsNegative)
            {
                return System.Convert.ToUInt64(-src.Minute);
            }
            else
            {
                return System.Convert.ToUInt64(src.Minute);
            }
        }

        #endregion Minutes to Decimal, Int, Float

        #region Minute to Day

        /// <summary>
        /// Keeps whole days from a minute count at 1440 minutes per day. Example: 3000 minutes
        /// gives 3000 / 1440 = 2 days, and the remainder of 120 triggers the report. 2880 converts
        /// silently.
        /// </summary>
        private static object MinuteIntervalToDayInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Minute / (24 * 60), 0) { IsNegative = src.IsNegative };

            if ((src.Minute % (24 * 60)) != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC,
                ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                sourceMetadata,
                targetMetadata,
                warningListener,
                Resources.FRACTIONAL_TRUNC_NO_VALUE,
                targetMetadata.Type);
            }

            return target;
        }

        #endregion Minute to Day

        #region Minute to DayHour

        /// <summary>
        /// Splits minutes into days and hours, and reports only a leftover below one hour, since
        /// whole hours go into the Hour field. Example: 3000 minutes gives 2 days and (3000 / 60) %
        /// 24 = 2 hours with no report, while 3005 gives the same with a report for 5 minutes.
        /// </summary>
        private static object MinuteIntervalToDayToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Minute / (24 * 60), (src.Minute / 60) % 24, 0, 0, 0) { IsNegative = src.IsNegative };

            if ((src.Minute % 60) != 0)
            {
                PostWarningOrError(
                    WarningCode.FRACTIONAL_TRUNC,
                    ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                    sourceMetadata,
                    targetMetadata,
                    warningListener,
                    Resources.FRACTIONAL_TRUNC_NO_VALUE,
                    targetMetadata.Type);
            }

            return target;
        }

        #endregion Minute to DayHour

        #region Minute to DayMinute

        /// <summary>
        /// Splits the minute count into days, hours and minutes without loss. Example: 3005 minutes
        /// gives 2 days, 2 hours and 5 minutes.
        /// </summary>
        private static object MinuteIntervalToDayToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(
                src.Minute / (24 * 60),
                (src.Minute / 60) % 24,
                src.Minute % 60,
                0,
                0)
            {
                IsNegative = src.IsNegative
            };

            return target;
        }

        #endregion Minute to DayMinute

        #region Minute to Hour

        /// <summary>
        /// Keeps whole hours. Example: 125 minutes gives 2 hours and, because 125 % 60 = 5, a
        /// report. 120 minutes converts silently.
        /// </summary>
        private static object MinuteIntervalToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(0, src.Minute / 60) { IsNegative = src.IsNegative };

            if ((src.Minute % 60) != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC,
                ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                sourceMetadata,
                targetMetadata,
                warningListener,
                Resources.FRACTIONAL_TRUNC_NO_VALUE,
                targetMetadata.Type);
            }
            return target;
        }

        #endregion Minute to Hour

        #region Minute to HourMinute

        /// <summary>
        /// Splits minutes into hours and minutes without loss and without a leading-field check.
        /// Example: 125 minutes becomes 2:05.
        /// </summary>
        private static object MinuteIntervalToHourToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan src = (DSITimeSpan)source;
            DSITimeSpan target = new DSITimeSpan(src.Minute / 60, src.Minute % 60, 0, 0) { IsNegative = src.IsNegative };

            return target;
        }

        #endregion Minute to HourMinute
        #endregion Minute
    }
}
