/*
 * Converts values between the type descriptions held in TypeMetadata by routing static calls to
 * one shared converter instance. That instance looks up a conversion delegate, first from an
 * overridable custom hook and then from a table indexed by source and target TDW, and calls it.
 * The private routines here turn minute, minute-to-second and second intervals into other interval
 * shapes, integers, decimals and strings, and also turn GUID and bit values into strings. Lossy
 * interval conversions report truncation through PostWarningOrError. That method throws for
 * application-to-wire conversions and posts a warning for every other direction. Two static flags
 * control string output.
 */
using Melnolia.Data.Internal.DotNetDSI.Properties;
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    public partial class DataConverter
    {
        /// <summary>
        /// Shared converter that the static Convert, ConvertToDefaultType and GetStandardConversion
        /// all dereference. It must be set, through SetInstance or this setter, before any of them
        /// is called, or they throw NullReferenceException.
        /// </summary>
        public static DataConverter Instance { get; set; }

        /// <summary>
        /// Static, so the value is shared by every converter instance. The constructor resets it to
        /// false.
        /// </summary>
        public static bool KeepNumStringLeadingZero { get; set; }
        /// <summary>
        /// When true, the interval-to-string routines pad the leading field to
        /// LengthOrIntervalPrecision digits. When false, they use a single-digit minimum width.
        /// Being static, it is reset to false each time any DataConverter is constructed.
        /// </summary>
        public static bool PadLeadingIntervalField { get; set; }

        /// <summary>
        /// Constructing any converter resets both static flags, so they must be set again after
        /// construction if a non-default format is wanted.
        /// </summary>
        public DataConverter()
        {
            KeepNumStringLeadingZero = false;
            PadLeadingIntervalField = false;
            // Builds the instance's conversion setup. GetStandardConversion later reads
            // m_Conversions through the static Instance, not through this object.
            InitializeConversions();
        }

        /// <summary>
        /// Replaces the shared instance used by every static entry point. Later calls see the new
        /// converter immediately.
        /// </summary>
        public static void SetInstance(DataConverter converter)
        {
            Instance = converter;
        }

        /// <summary>
        /// Static entry point. It forwards to the shared instance, so subclasses can supply custom
        /// delegates through GetCustomConvertDelegate.
        /// </summary>
        public static object Convert(object sourceData, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            return Instance.DoConvert(sourceData, sourceMetadata, targetMetadata, warningListener);
        }

        /// <summary>
        /// Forwards to the overridable DoConvertToDefaultType on the shared instance. The base
        /// version returns the data unchanged.
        /// </summary>
        public static object ConvertToDefaultType(object srcData, TypeMetadata srcMetadata)
        {
            return Instance.DoConvertToDefaultType(srcData, srcMetadata);
        }

        /// <summary>
        /// Delegate lookup and its exceptions come before the null check. A null or DBNull source
        /// with an unsupported type pair therefore still throws, while a supported pair returns
        /// null without calling the delegate.
        /// </summary>
        private object DoConvert(object sourceData, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            ConvertDelegate convertDelegate = GetCustomConvertDelegate(sourceMetadata, targetMetadata);
            
            // If there's no custom conversion function, try getting a standard one.
            if (convertDelegate == null)
            {
                // A non-zero UserDataType marks a custom type. These have no entries in the
                // standard table, so they can only be converted by a delegate from
                // GetCustomConvertDelegate.
                if (sourceMetadata.UserDataType != 0)
                {
                    throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_CONVERSION_FROM_CUSTOM_TYPE, sourceMetadata.UserDataType));
                }
                if (targetMetadata.UserDataType != 0)
                {
                    throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_CONVERSION_TO_CUSTOM_TYPE, targetMetadata.UserDataType));
                }
                convertDelegate = GetStandardConversion(sourceMetadata, targetMetadata);
            }

            // NIL and other special values
            if (sourceData == null || System.DBNull.Value == sourceData)
                return null;

            // The chosen delegate receives both metadata objects and the listener, so truncation
            // checks inside it can warn or throw depending on direction.
            return convertDelegate(sourceData, sourceMetadata, targetMetadata, warningListener);
        }

        /// <summary>
        /// Looks up the delegate in a two-level table, with the first index from the source TDW and
        /// the second from the target TDW. A null entry means the pair is unsupported and an
        /// exception is thrown. An index outside the table would throw IndexOutOfRangeException
        /// instead.
        /// </summary>
        protected static ConvertDelegate GetStandardConversion(TypeMetadata sourceMetadata, TypeMetadata targetMetadata)
        {
            ConvertDelegate convertDelegate = Instance.m_Conversions[(int)sourceMetadata.TDW][(int)targetMetadata.TDW];
            if (convertDelegate == null)
            {
                // For a wire-to-application conversion whose target is Timestamp, the error
                // message names DateTime as the target type instead of Timestamp.
                if (sourceMetadata.Source == TypeMetadata.SourceType.Wire && targetMetadata.Source == TypeMetadata.SourceType.Application && targetMetadata.Type == SqlType.Type_Timestamp)
                {
                    throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_CONVERSION, sourceMetadata.Type, SqlType.DateTime));
                }
                throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_CONVERSION, sourceMetadata.Type, targetMetadata.Type));
            }
            else
                return convertDelegate;
        }

        /// <summary>
        /// Converts a whole-minute interval to seconds. For example, 7 minutes gives 420 seconds.
        /// No fraction exists, so nothing is truncated and no warning is posted.
        /// </summary>
        private static object MinuteIntervalToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan(0, 0, ((value.Minute * 60)), 0);

            // The sign is stored separately from the magnitude fields and is copied before
            // CheckLeadingSecond runs, so the check sees the final value.
            newValue.IsNegative = value.IsNegative;
            CheckLeadingSecond(newValue, targetMetadata);
            return newValue;
        }

        /// <summary>
        /// Formats the magnitude with a literal minus prefix. For example, -7 minutes with padding
        /// on and LengthOrIntervalPrecision 4 builds "-{0:0000}" and gives "-0007". With padding
        /// off it builds "-{0:0}" and gives "-7".
        /// </summary>
        private static object MinuteIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan)source;

            StringBuilder builder = new StringBuilder(value.IsNegative ? "-{0:" : "{0:");
            if (PadLeadingIntervalField)
            {
                builder.Append(new String('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                builder.Append("0");
            }
            builder.Append("}");

            return String.Format(builder.ToString(), value.Minute);
        }

        /// <summary>
        /// The Minute field holds the total minutes, which can exceed 59. Whole days are taken by
        /// integer division by 1440. For example, 3000 minutes gives 2 days, and the remaining 120
        /// minutes trigger the truncation report.
        /// </summary>
        private static object MinuteToSecondIntervalToDayInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan((value.Minute / 1440), 0);

            newValue.IsNegative = value.IsNegative;

            // Any leftover minutes, seconds or fraction are lost in a day-only result.
            // PostWarningOrError either throws or warns, and on a warning the truncated day value
            // is still returned.
            if ((value.Minute % 1440) != 0 || value.Second != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// Whole hours come from minutes divided by 60. For example, 125 minutes 10 seconds gives 2
        /// hours and reports truncation for the lost 5 minutes and 10 seconds.
        /// </summary>
        private static object MinuteToSecondIntervalToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan(0, (value.Minute / 60));

            newValue.IsNegative = value.IsNegative;

            if ((value.Minute % 60) != 0 || value.Second != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// Keeps the total minutes and drops seconds and fraction. For example, 4:30.5 becomes 4
        /// minutes with a truncation report.
        /// </summary>
        private static object MinuteToSecondIntervalToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan(0, value.Minute, 0, 0);

            newValue.IsNegative = value.IsNegative;

            if (value.Second != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// Folds minutes into seconds and keeps the fraction unchanged. For example, 2 minutes 5
        /// seconds with fraction 500 becomes 125 seconds with fraction 500. No information is lost,
        /// so no truncation is reported.
        /// </summary>
        private static object MinuteToSecondIntervalToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan(0, 0, value.Second, value.Fraction);

            newValue.IsNegative = value.IsNegative;

            if (value.Minute != 0)
            {
                newValue.Second += (value.Minute * 60);
            }

            // Runs after minutes are folded in, so the check sees the full second count.
            CheckLeadingSecond(newValue, targetMetadata);

            return newValue;
        }

        /// <summary>
        /// Days come from total minutes divided by 1440, and hours come from total hours modulo 24.
        /// For example, 1530 minutes gives 1 day and 1 hour, with truncation reported for the 30
        /// remaining minutes. 1500 minutes gives 1 day 1 hour exactly, with no report.
        /// </summary>
        private static object MinuteToSecondIntervalToDayToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan)source;
            DSITimeSpan newValue = new DSITimeSpan((value.Minute / 1440), (value.Minute / 60) % 24);

            newValue.IsNegative = value.IsNegative;

            if ((value.Minute % 60) != 0 || value.Second != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// Splits total minutes into days, hours modulo 24 and minutes modulo 60. For example, 1530
        /// minutes gives 1 day, 1 hour, 30 minutes. Only seconds and fraction can be lost here.
        /// </summary>
        private static object MinuteToSecondIntervalToDayToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan)source;
            DSITimeSpan newValue = new DSITimeSpan((value.Minute / 1440), (value.Minute / 60) % 24, value.Minute % 60, 0, 0);

            newValue.IsNegative = value.IsNegative;

            if (value.Second != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// Every source field has a place in the target, so nothing is truncated and no report is
        /// made. For example, 1530 minutes 9 seconds gives 1 day, 1 hour, 30 minutes, 9 seconds.
        /// </summary>
        private static object MinuteToSecondIntervalToDayToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan)source;
            DSITimeSpan newValue = new DSITimeSpan((value.Minute / 1440), (value.Minute / 60) % 24, value.Minute % 60, value.Second, value.Fraction);

            newValue.IsNegative = value.IsNegative;
            return newValue;
        }

        /// <summary>
        /// Hours are not wrapped at 24 because the target has no day field. For example, 1530
        /// minutes gives 25 hours 30 minutes.
        /// </summary>
        private static object MinuteToSecondIntervalToHourToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan((value.Minute / 60), value.Minute % 60, 0, 0);

            newValue.IsNegative = value.IsNegative;

            if (value.Second != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// Same split as the hour-to-minute case, with seconds and fraction carried over, so
        /// nothing is lost and no report is made.
        /// </summary>
        private static object MinuteToSecondIntervalToHourToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan((value.Minute / 60), value.Minute % 60, value.Second, value.Fraction);

            newValue.IsNegative = value.IsNegative;
            return newValue;
        }

        /// <summary>
        /// Builds a pattern such as "{0:0}:{1:00}.{2:000}" for Precision 3. For example, 5 minutes
        /// 7 seconds with fraction 250 gives "5:07.250". Seconds always use two digits, and the
        /// fraction uses exactly Precision digits.
        /// </summary>
        private static object MinuteToSecondIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan)source;

            StringBuilder builder = new StringBuilder(value.IsNegative ? "-{0:" : "{0:");
            if (PadLeadingIntervalField)
            {
                builder.Append(new String('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                builder.Append("0");
            }
            builder.Append("}:{1:00}.{2:");
            // The fraction is an integer count of units of 10 to the power of minus Precision.
            // Padding it to Precision digits keeps its place value. For example, fraction 5 at
            // Precision 3 prints as "005", not "5".
            builder.Append(new String('0', (int) sourceMetadata.Precision));
            builder.Append("}");

            return String.Format(builder.ToString(), value.Minute, value.Second, value.Fraction);
        }

        /// <summary>
        /// Builds seconds plus fraction as a decimal. For example, 12 seconds with fraction 345 at
        /// Precision 3 gives 12 + 345/1000 = 12.345, or -12.345 when negative.
        /// </summary>
        private static object SecondIntervalToDecimal(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            decimal wholePart = System.Convert.ToDecimal(value.Second);
            decimal nanoPart = System.Convert.ToDecimal(value.Fraction);

            if (nanoPart != 0)
            {
                // Divides by ten Precision times. Decimal arithmetic keeps these divisions exact
                // at this scale.
                for (int i = sourceMetadata.Precision; i > 0; i--)
                {
                    nanoPart = nanoPart / 10;
                }
            }

            if (value.IsNegative)
            {
                return -(wholePart + nanoPart);
            }
            else
            {
                return wholePart + nanoPart; 
            }
        }

        /// <summary>
        /// The fraction is dropped, with a report whose type name follows the target's IsSigned.
        /// The remaining seconds must fit -128 to 127, or System.Convert.ToSByte throws
        /// OverflowException.
        /// </summary>
        private static object SecondIntervalToSInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;

            //truncation check
            if (value.Fraction != 0)
            {
                // On the warning path execution continues and the truncated whole seconds are
                // returned. On the throwing path, which is application to wire, nothing is
                // returned.
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.IsSigned ? Resources.TYPE_INT8 : Resources.TYPE_UINT8);
            }

            if (value.IsNegative)
            {
                return System.Convert.ToSByte(-value.Second);
            }
            else
            {
                return System.Convert.ToSByte(value.Second);
            }
        }

        /// <summary>
        /// A negative interval cannot be represented in an unsigned type. Only negative zero,
        /// meaning zero seconds and zero fraction, is accepted and returned as 0.
        /// </summary>
        private static object SecondIntervalToUInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;

            //truncation check
            if (value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.IsSigned ? Resources.TYPE_INT8 : Resources.TYPE_UINT8);
            }

            if (value.IsNegative)
            {
                if (value.Second == 0 && value.Fraction == 0)
                {
                    return (byte) 0;
                }
                // A negative interval with any non-zero seconds or fraction, even -0.5, ends here.
                // The message shows the source rendered by SecondIntervalToString, which never
                // reads its target argument, so passing null is acceptable.
                throw ExceptionBuilder.CreateException(ErrorCode.DIAG_NUM_VAL_OUT_OF_RANGE, Resources.CONVERSION_ERROR, Resources.TYPE_SECOND, Resources.TYPE_UINT8, SecondIntervalToString(source, sourceMetadata, null, warningListener));
            }
            else
            {
                return System.Convert.ToByte(value.Second);
            }
        }

        /// <summary>
        /// Same pattern as the 8-bit signed case, with a range of -32768 to 32767 before
        /// OverflowException.
        /// </summary>
        private static object SecondIntervalToSInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;

            //truncation check
            if (value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.IsSigned ? Resources.TYPE_INT16 : Resources.TYPE_UINT16);
            }

            if (value.IsNegative)
            {
                return System.Convert.ToInt16(-value.Second);
            }
            else
            {
                return System.Convert.ToInt16(value.Second);
            }
        }

        /// <summary>
        /// Same negative-zero rule as the other unsigned conversions. Positive values above 65535
        /// make ToUInt16 throw OverflowException.
        /// </summary>
        private static object SecondIntervalToUInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;

            //truncation check
            if (value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.IsSigned ? Resources.TYPE_INT16 : Resources.TYPE_UINT16);
            }

            if (value.IsNegative)
            {
                if (value.Second == 0 && value.Fraction == 0)
                {
                    return (UInt16) 0;
                }
                throw ExceptionBuilder.CreateException(ErrorCode.DIAG_NUM_VAL_OUT_OF_RANGE, Resources.CONVERSION_ERROR, Resources.TYPE_SECOND, Resources.TYPE_UINT16, SecondIntervalToString(source, sourceMetadata, null, warningListener));
            }
            else
            {
                return System.Convert.ToUInt16(value.Second);
            }
        }

        /// <summary>
        /// Negates the seconds before conversion, then narrows to int. Out-of-range values throw
        /// OverflowException.
        /// </summary>
        private static object SecondIntervalToSInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;

            //truncation check
            if (value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.IsSigned ? Resources.TYPE_INT32 : Resources.TYPE_UINT32);
            }

            if (value.IsNegative)
            {
                return System.Convert.ToInt32(-value.Second);
            }
            else
            {
                return System.Convert.ToInt32(value.Second);
            }
        }

        /// <summary>
        /// Negative-zero intervals return 0, and any other negative interval throws the
        /// out-of-range error.
        /// </summary>
        private static object SecondIntervalToUInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;

            //truncation check
            if (value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.IsSigned ? Resources.TYPE_INT32 : Resources.TYPE_UINT32);
            }

            if (value.IsNegative)
            {
                if (value.Second == 0 && value.Fraction == 0)
                {
                    return (UInt32) 0;
                }
                throw ExceptionBuilder.CreateException(ErrorCode.DIAG_NUM_VAL_OUT_OF_RANGE, Resources.CONVERSION_ERROR, Resources.TYPE_SECOND, Resources.TYPE_UINT32, SecondIntervalToString(source, sourceMetadata, null, warningListener));
            }
            else
            {
                return System.Convert.ToUInt32(value.Second);
            }
        }

        /// <summary>
        /// Here the seconds are widened to long first and negated afterwards.
        /// </summary>
        private static object SecondIntervalToSInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;

            //truncation check
            if (value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.IsSigned ? Resources.TYPE_INT64 : Resources.TYPE_UINT64);
            }

            if (value.IsNegative)
            {
                return -System.Convert.ToInt64(value.Second);
            }
            else
            {
                return System.Convert.ToInt64(value.Second);
            }
        }

        /// <summary>
        /// Negative-zero intervals return 0, any other negative interval throws, and positive
        /// seconds are widened to ulong.
        /// </summary>
        private static object SecondIntervalToUInt64(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;

            //truncation check
            if (value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.IsSigned ? Resources.TYPE_INT64 : Resources.TYPE_UINT64);
            }

            if (value.IsNegative)
            {
                if (value.Second == 0 && value.Fraction == 0)
                {
                    return (UInt64) 0;
                }
                throw ExceptionBuilder.CreateException(ErrorCode.DIAG_NUM_VAL_OUT_OF_RANGE, Resources.CONVERSION_ERROR, Resources.TYPE_SECOND, Resources.TYPE_UINT64, SecondIntervalToString(source, sourceMetadata, null, warningListener));
            }
            else
            {
                return System.Convert.ToUInt64(value.Second);
            }
        }

        /// <summary>
        /// Total seconds are divided by 86400 for whole days. For example, 90000 seconds gives 1
        /// day, and the remaining 3600 seconds trigger the truncation report.
        /// </summary>
        private static object SecondIntervalToDayInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan((value.Second / 86400), 0);
            newValue.IsNegative = value.IsNegative;

            if ((value.Second % 86400) != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// Days are seconds divided by 86400, and hours are total hours modulo 24. For example,
        /// 90000 seconds gives 1 day 1 hour exactly, so no truncation is reported.
        /// </summary>
        private static object SecondIntervalToDayToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan((value.Second / 86400), (value.Second / 3600) % 24);
            newValue.IsNegative = value.IsNegative;

            if ((value.Second % 3600) != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// For example, 90061 seconds gives 1 day, 1 hour, 1 minute. The leftover second triggers
        /// the truncation report.
        /// </summary>
        private static object SecondIntervalToDayToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan((value.Second / 86400), (value.Second / 3600) % 24, (value.Second / 60) % 60, 0, 0);
            newValue.IsNegative = value.IsNegative;

            if ((value.Second % 60) != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// Full breakdown with the fraction carried over. For example, 90061 seconds gives 1 day, 1
        /// hour, 1 minute, 1 second, with no loss and no report.
        /// </summary>
        private static object SecondIntervalToDayToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan((value.Second / 86400), (value.Second / 3600) % 24, (value.Second / 60) % 60, value.Second % 60, value.Fraction);
            newValue.IsNegative = value.IsNegative;

            return newValue;
        }

        /// <summary>
        /// Hours are not wrapped at 24. For example, 7260 seconds gives 2 hours, and the 60
        /// leftover seconds are reported as truncated.
        /// </summary>
        private static object SecondIntervalToHourInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan(0, (value.Second / 3600));
            newValue.IsNegative = value.IsNegative;

            if ((value.Second % 3600) != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// Hours stay unwrapped because the target has no day field. For example, 93660 seconds
        /// gives 26 hours 1 minute.
        /// </summary>
        private static object SecondIntervalToHourToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan(0, (value.Second / 3600), (value.Second / 60) % 60, 0, 0);
            newValue.IsNegative = value.IsNegative;

            if ((value.Second % 60) != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// Splits seconds into unwrapped hours, minutes and seconds and keeps the fraction, so
        /// nothing is lost.
        /// </summary>
        private static object SecondIntervalToHourToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan(0, (value.Second / 3600), (value.Second / 60) % 60, value.Second % 60, value.Fraction);
            newValue.IsNegative = value.IsNegative;
            return newValue;
        }

        /// <summary>
        /// For example, 125 seconds gives 2 minutes, and the 5 leftover seconds are reported as
        /// truncated.
        /// </summary>
        private static object SecondIntervalToMinuteInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan(0, (value.Second / 60), 0, 0);
            newValue.IsNegative = value.IsNegative;

            if ((value.Second % 60) != 0 || value.Fraction != 0)
            {
                PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, sourceMetadata, targetMetadata, warningListener, Resources.FRACTIONAL_TRUNC_NO_VALUE, targetMetadata.Type);
            }

            return newValue;
        }

        /// <summary>
        /// For example, 125 seconds with fraction 40 gives 2 minutes 5 seconds with fraction 40. No
        /// loss occurs, so there is no report.
        /// </summary>
        private static object SecondIntervalToMinuteToSecondInterval(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan) source;
            DSITimeSpan newValue = new DSITimeSpan(0, (value.Second / 60), value.Second % 60, value.Fraction);
            newValue.IsNegative = value.IsNegative;

            return newValue;
        }

        /// <summary>
        /// Builds a pattern such as "{0:0}.{1:000}". For example, 12 seconds with fraction 5 at
        /// Precision 3 gives "12.005", or "-12.005" when negative. The unsigned conversions also
        /// use this to render values in error messages.
        /// </summary>
        private static object SecondIntervalToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            DSITimeSpan value = (DSITimeSpan)source;

            StringBuilder builder = new StringBuilder(value.IsNegative ? "-{0:" : "{0:");
            if (PadLeadingIntervalField)
            {
                builder.Append(new String('0', sourceMetadata.LengthOrIntervalPrecision));
            }
            else
            {
                builder.Append("0");
            }
            builder.Append("}.{1:");
            builder.Append(new String('0', (int) sourceMetadata.Precision));
            builder.Append("}");

            return String.Format(builder.ToString(), value.Second, value.Fraction);
        }

        private static object GuidToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            // Uses the Guid default format: 32 hex digits in hyphenated groups.
            return ((Guid)source).ToString();
        }

        /// <summary>
        /// Base converter supplies no custom delegates. An override that returns non-null bypasses
        /// both the custom-type checks and the standard table in DoConvert.
        /// </summary>
        protected virtual ConvertDelegate GetCustomConvertDelegate(TypeMetadata sourceMetadata, TypeMetadata targetMetadata)
        {
            return null;
        }

        /// <summary>
        /// Base behaviour is identity, returning the same object with no conversion.
        /// </summary>
        protected virtual object DoConvertToDefaultType(object srcData, TypeMetadata srcMetadata)
        {
            return srcData;
        }

        /// <summary>
        /// The direction decides severity. Only an application-to-wire conversion turns a
        /// truncation into an exception. Every other direction posts a warning, and the caller goes
        /// on to return the truncated value.
        /// </summary>
        private static void PostWarningOrError(WarningCode warningCode, ErrorCode errorCode, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener, string message, params object[] args)
        {
            if (sourceMetadata.Source == TypeMetadata.SourceType.Application && targetMetadata.Source == TypeMetadata.SourceType.Wire)
            {
                throw ExceptionBuilder.CreateException(errorCode, message, args);
            }
            else
            {
                ExceptionBuilder.PostWarning(warningListener, warningCode, message, args);
            }
        }

        /// <summary>
        /// Unboxes the source as bool, so any other boxed type throws InvalidCastException. True
        /// gives "1", and false gives "0".
        /// </summary>
        private static object BitToString(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            if ((bool) source)
                return "1";
            else
                return "0";
        }
    }
}
