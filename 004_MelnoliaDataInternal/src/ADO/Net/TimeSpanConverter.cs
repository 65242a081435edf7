using System;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Linq;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;

namespace Melnolia.Data.Internal.ADO.Net
{
    /// <summary>
    /// An internal class that is used to convert SQL interval values to and from .NET TimeSpan values.
    /// </summary>
    static public class TimeSpanConverter
    {
        /// <summary>
        /// Handles Interval Day convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object DayConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            // Sign comes from the whole tick count, so a span shorter than one day, such as -30
            // minutes, still yields 0 days flagged negative.
            DSITimeSpan retVal = new DSITimeSpan((uint)Math.Abs(source.Days), 0);
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Handles Interval Day To Hour convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object DayToHourConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            DSITimeSpan retVal = new DSITimeSpan((uint)Math.Abs(source.Days), (uint)Math.Abs(source.Hours));
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Handles Interval Day To Minute convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object DayToMinuteConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            DSITimeSpan retVal = new DSITimeSpan((uint)Math.Abs(source.Days), (uint)Math.Abs(source.Hours), (uint)Math.Abs(source.Minutes), 0, 0);
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Handles Interval Day To Second convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object DayToSecondConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            // Ticks beyond the whole second, 0 to 9,999,999 (seven digits), taken as absolute
            // because the sign is carried by IsNegative.
            uint fraction = (uint)Math.Abs(source.Ticks % TimeSpan.TicksPerSecond);

            uint fractionAdjustedForPrecision;
            if (targetMetadata.Precision > 7)
            {
                // Widens seven tick digits to the target precision. The .1 keeps a Math.Pow result
                // just under a power of ten from truncating one lower. For precision 9, 0.1234567
                // s gives 1234567 * 100 = 123456700.
                fractionAdjustedForPrecision = fraction * (uint)(.1 + Math.Pow(10, targetMetadata.Precision - 7));
            }
            else if (targetMetadata.Precision < 7)
            {
                // Narrows to fewer digits by truncating. For precision 3, 0.1234567 s gives
                // 1234567 / 10000 = 123.
                fractionAdjustedForPrecision = fraction / (uint)(.1 + Math.Pow(10, 7 - targetMetadata.Precision));
            }
            else
            {
                fractionAdjustedForPrecision = fraction;
            }

            DSITimeSpan retVal = new DSITimeSpan((uint)Math.Abs(source.Days), (uint)Math.Abs(source.Hours),
                (uint)Math.Abs(source.Minutes), (uint)Math.Abs(source.Seconds), fractionAdjustedForPrecision);
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Converts a .NET TimeSpan to a SQL interval value of the specified type.
        /// </summary>
        /// <param name="sourceData">.NET TimeSpan to convert.</param>
        /// <param name="targetMetadata">Metadata for conversion target.</param>
        /// <returns>SQL value pointer and length/indicator.</returns>
        public static object FromTimeSpan(TimeSpan sourceData, TypeMetadata targetMetadata)
        {
            // The index is the type code minus 29, so m_Conversions must list the interval types
            // in exactly the order of their codes.
            ConvertDelegate del = m_Conversions[(Int16)targetMetadata.TDW - 29];
            if (del == null)
            {
                throw new InvalidOperationException(string.Format(Internal.ADO.Net.Properties.Resources.INVALID_TO_TIMESPAN_CONVERSION, targetMetadata.Type));
            }
            else
            {
                return del(sourceData, targetMetadata);
            }
        }

        /// <summary>
        /// Handles Interval Hour convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object HourConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            // TimeSpan components share the span's sign, so -1.02:00 gives Days -1 and Hours -2,
            // that is -26, stored as 26 with IsNegative set.
            DSITimeSpan retVal = new DSITimeSpan(0, (uint)Math.Abs(source.Days * 24 + source.Hours));
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Handles Interval Hour To Minute convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object HourToMinuteConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            DSITimeSpan retVal = new DSITimeSpan(0, (uint)Math.Abs(source.Days * 24 + source.Hours), (uint)Math.Abs(source.Minutes), 0, 0);
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Handles Interval Hour To Second convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object HourToSecondConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            uint fraction = (uint)Math.Abs(source.Ticks % TimeSpan.TicksPerSecond);

            uint fractionAdjustedForPrecision;
            if (targetMetadata.Precision > 7)
            {
                fractionAdjustedForPrecision = fraction * (uint)(.1 + Math.Pow(10, targetMetadata.Precision - 7));
            }
            else if (targetMetadata.Precision < 7)
            {
                fractionAdjustedForPrecision = fraction / (uint)(.1 + Math.Pow(10, 7 - targetMetadata.Precision));
            }
            else
            {
                fractionAdjustedForPrecision = fraction;
            }

            DSITimeSpan retVal = new DSITimeSpan(0, (uint)Math.Abs(source.Days * 24 + source.Hours),
                (uint)Math.Abs(source.Minutes), (uint)Math.Abs(source.Seconds), fractionAdjustedForPrecision);
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Handles Interval Minute convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object MinuteConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            // Folds days and hours into minutes. For example, 1.02:03 gives 1440 + 120 + 3 = 1563.
            DSITimeSpan retVal = new DSITimeSpan(0, 0, (uint)Math.Abs(source.Days * 60 * 24 + source.Hours * 60 + source.Minutes), 0, 0);
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Handles Interval Minute To Second convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object MinuteToSecondConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            uint fraction = (uint)Math.Abs(source.Ticks % TimeSpan.TicksPerSecond);

            uint fractionAdjustedForPrecision;
            if (targetMetadata.Precision > 7)
            {
                fractionAdjustedForPrecision = fraction * (uint)(.1 + Math.Pow(10, targetMetadata.Precision - 7));
            }
            else if (targetMetadata.Precision < 7)
            {
                fractionAdjustedForPrecision = fraction / (uint)(.1 + Math.Pow(10, 7 - targetMetadata.Precision));
            }
            else
            {
                fractionAdjustedForPrecision = fraction;
            }

            DSITimeSpan retVal = new DSITimeSpan(0, 0, (uint)Math.Abs(source.Days * 24 * 60 + source.Hours * 60 + source.Minutes),
                (uint)Math.Abs(source.Seconds), fractionAdjustedForPrecision);
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Handles Interval Month convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object MonthConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            //There can not be an ISO-equivalent format for months
            DSIMonthSpan retVal = new DSIMonthSpan(0, (uint)Math.Abs(source.Days / 31));
            // Months are counted as 31-day blocks of the span's days, so 62 days gives 2 months.
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Handles Interval Second convert.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object SecondConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            uint fraction = (uint)Math.Abs(source.Ticks % TimeSpan.TicksPerSecond);

            uint fractionAdjustedForPrecision;
            if (targetMetadata.Precision > 7)
            {
                fractionAdjustedForPrecision = fraction * (uint)(.1 + Math.Pow(10, targetMetadata.Precision - 7));
            }
            else if (targetMetadata.Precision < 7)
            {
                fractionAdjustedForPrecision = fraction / (uint)(.1 + Math.Pow(10, 7 - targetMetadata.Precision));
            }
            else
            {
                fractionAdjustedForPrecision = fraction;
            }

            // All whole units fold into seconds. For example, 0.01:01:05 gives 3600 + 60 + 5 =
            // 3665, with the fraction scaled separately.
            DSITimeSpan retVal = new DSITimeSpan(0, 0, 0, (uint)Math.Abs(source.Days * 24 * 60 * 60 + source.Hours * 60 * 60 + source.Minutes * 60 + source.Seconds), fractionAdjustedForPrecision);
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Converts a source object to a .NET TimeSpan.  In the case of a
        /// monthspan, the result is mostly useless as the TimeSpan can't
        /// represent intervals on a monthly scale accurately.  Rely on the
        /// presence of the IsNegative property on DSIMonthSpan to indicate
        /// whether the result should be negated, but apart from this, perform
        /// a bruteforce year + month calculation for the TimeSpan conversion.
        /// </summary>
        /// <param name="sourceData"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public static object ToTimeSpan(object sourceData, TypeMetadata metadata)
        {
            // Both null and DBNull map to null rather than a zero TimeSpan.
            if (null == sourceData || System.DBNull.Value == sourceData)
                return null;

            if (sourceData is TimeSpan)
                return sourceData;

            if (sourceData is DSIMonthSpan)
            {
                // Inverse of the 365-day year and 31-day month counts used on the way in, so 1
                // year 2 months becomes 365 + 62 = 427 days.
                DSIMonthSpan sourceSpan = (DSIMonthSpan)sourceData;
                //Conversion is implicit in this constructor:
                TimeSpan result = new TimeSpan(
                    sourceSpan.Year * 365 * TimeSpan.TicksPerDay +
                    sourceSpan.Month * 31 * TimeSpan.TicksPerDay);

                if (sourceSpan.IsNegative)
                {
                    return result.Negate();
                }
                else
                {
                    return result;
                }
            }

            if (sourceData is DSITimeSpan)
            {
                DSITimeSpan sourceSpan = (DSITimeSpan)sourceData;
                //Conversion is implicit in this constructor:
                //To give extra tick resolution on timespans, account for more precision on fractional seconds by
                //this heinous division.  Precision values below 3 are not suppported in DSI.
                long subSecondUnitAdjustment = TimeSpan.TicksPerSecond / 1000;
                // Starts from 10000 ticks per millisecond. At precision 6 each fraction unit is 10
                // ticks, and at 7 it is 1 tick, so 123456 at precision 6 gives 1234560 ticks.
                if (metadata.Precision > 3)
                {
                    subSecondUnitAdjustment /= (long)(.1 + Math.Pow(10, metadata.Precision - 3));
                }
                else if (metadata.Precision < 3)
                {
                    subSecondUnitAdjustment /= (long)(.1 + Math.Pow(10, 3 - metadata.Precision));
                }

                TimeSpan result = new TimeSpan(
                    sourceSpan.Day * TimeSpan.TicksPerDay +
                    sourceSpan.Hour * TimeSpan.TicksPerHour +
                    sourceSpan.Minute * TimeSpan.TicksPerMinute +
                    sourceSpan.Second * TimeSpan.TicksPerSecond +
                    (metadata.Precision > 7
                        ? sourceSpan.Fraction / (long)(.1 + Math.Pow(10, metadata.Precision - 7))
                        : sourceSpan.Fraction * subSecondUnitAdjustment));

                // The parts are all unsigned magnitudes, so the sign is applied once to the total.
                if (sourceSpan.IsNegative)
                {
                    return result.Negate();
                }
                else
                {
                    return result;
                }
            }

            // Anything other than null, DBNull, TimeSpan, DSIMonthSpan or DSITimeSpan is rejected
            // rather than coerced.
            throw new InvalidOperationException(string.Format(Internal.ADO.Net.Properties.Resources.INVALID_TO_TIMESPAN_CONVERSION, sourceData.GetType().FullName));
        }

        /// <summary>
        /// Handles Interval Year conversion.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object YearConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            //There can not be an ISO-equivalent format for years
            DSIMonthSpan retVal = new DSIMonthSpan((uint)Math.Abs(source.Days / 365), 0);
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        /// <summary>
        /// Handles Interval Year To Month conversion.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="targetMetadata"></param>
        /// <returns></returns>
        private static object YearToMonthConversion(TimeSpan source, TypeMetadata targetMetadata)
        {
            // Years count 365-day blocks, and months count 31-day blocks of the remainder. For
            // example, 400 days gives 1 year, and the remainder of 35 gives 1 month.
            DSIMonthSpan retVal = new DSIMonthSpan((uint)Math.Abs(source.Days / 365), (uint)Math.Abs((source.Days % 365) / 31));
            retVal.IsNegative = source.Ticks < 0;
            return retVal;
        }

        private delegate object ConvertDelegate(TimeSpan source, TypeMetadata targetMetadata);

        /// <summary>
        /// Position is significant: FromTimeSpan indexes this array by type code minus 29.
        /// Reordering or inserting entries maps types to the wrong converter.
        /// </summary>
        private static readonly ConvertDelegate[] m_Conversions = new ConvertDelegate[]{
            YearConversion, //INTERVAL_YEAR
            MonthConversion, //INTERVAL_MONTH
            DayConversion, //INTERVAL_DAY
            HourConversion, //INTERVAL_HOUR
            MinuteConversion, //INTERVAL_MINUTE
            SecondConversion, //INTERVAL_SECOND
            YearToMonthConversion, //INTERVAL_YEAR_TO_MONTH
            DayToHourConversion, //INTERVAL_DAY_TO_HOUR
            DayToMinuteConversion, //INTERVAL_DAY_TO_MINUTE
            DayToSecondConversion, //INTERVAL_DAY_TO_SECOND
            HourToMinuteConversion, //INTERVAL_HOUR_TO_MINUTE
            HourToSecondConversion, //INTERVAL_HOUR_TO_SECOND
            MinuteToSecondConversion //INTERVAL_MINUTE_TO_SECOND
        }; //If indexed by (int)MelnoliaType - (int)MelnoliaType.INTERVAL_YEAR
    }
}
