/*
 * Converts boxed decimal, SqlDecimal, double, float, string and other IConvertible values into
 * bool (bit) and 8-, 16- and 32-bit signed and unsigned integers. Every converter has the same
 * (source, source metadata, target metadata, warning listener) signature and returns a boxed
 * object, so they can be used wherever a delegate of that shape is expected. Numeric converters
 * truncate toward zero and post a FRACTIONAL_TRUNC warning when the fraction is lost. Out-of-range
 * values throw instead. String converters try an integer parse first and fall back to an
 * invariant-culture double parse, and they are the only converters that read the metadata
 * arguments.
 */
using System;
using System.Globalization;
using System.Data.SqlTypes;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    public partial class DataConverter
    {
        /// <summary>
        /// Maps a decimal or SqlDecimal in the half-open range [0, 2) onto a bool. Exact 0 and 1
        /// convert silently. Any other value inside the range is truncated toward zero and posts a
        /// FRACTIONAL_TRUNC warning that names the bit type.
        /// </summary>
        private static object DecimalToBit(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            try
            {
                decimal sourceNumber;
                // A SqlDecimal is unwrapped through Value, which throws on a SQL null. That throw
                // happens inside the try, so the catch below turns it into the same conversion
                // error as a bad range.
                if (source is SqlDecimal)
                {
                    SqlDecimal sd = ((SqlDecimal)source);
                    sourceNumber = sd.Value;
                }
                else
                {
                    sourceNumber = (decimal)source;
                }

                // Negative values and values of 2 or more cannot truncate to 0 or 1, so they are
                // rejected before the exact checks. For example, -0.1 and 2.0 both throw here.
                if (0 > sourceNumber || 2 <= sourceNumber)
                {
                    throw ExceptionBuilder.CreateException(Resources.CONVERSION_ERROR, Resources.TYPE_DECIMAL, Resources.TYPE_BIT, source.ToString());
                }

                if (1 == sourceNumber)
                {
                    return true;
                }

                if (0 == sourceNumber)
                {
                    return false;
                }

                // Having passed the range check and both exact checks, a value below 1 lies
                // strictly between 0 and 1. For example, 0.25 posts a warning and truncates to
                // false.
                if (1 > sourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_BIT);
                    return false;
                }

                // Only values strictly between 1 and 2 reach this point. For example, 1.5 posts a
                // warning and truncates to true.
                ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_BIT);
                return true;
            }
            catch
            {
                // Every exception raised in the try is replaced by a fresh conversion error
                // carrying the same type names. This includes the range error thrown above and
                // anything thrown while posting the warning.
                throw ExceptionBuilder.CreateException(Resources.CONVERSION_ERROR, Resources.TYPE_DECIMAL, Resources.TYPE_BIT, source.ToString());
            }
        }

        /// <summary>
        /// Converts an IConvertible source to bool by first converting it to a byte. Only a byte
        /// result of exactly 1 or 0 is accepted.
        /// </summary>
        private static object ToBit<SourceT>(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener) where SourceT : IConvertible
        {
            try
            {
                byte trueValue = 1;
                // The value is converted with System.Convert.ToByte, so floating-point sources are
                // rounded rather than truncated. For example, a double 0.6 becomes 1 and returns
                // true without any warning. A value such as 300 overflows, and the empty catch
                // swallows that exception.
                if (trueValue.Equals(System.Convert.ToByte((SourceT)source)))
                {
                    return true;
                }

                byte falseValue = 0;
                if (falseValue.Equals(System.Convert.ToByte((SourceT)source)))
                {
                    return false;
                }
            }
            catch
            {
            }

            // This is reached when the byte result is neither 0 nor 1, or when the cast or
            // conversion threw. The error names the runtime type of SourceT rather than a resource
            // type name.
            throw ExceptionBuilder.CreateException(Resources.CONVERSION_ERROR, typeof(SourceT).ToString(), Resources.TYPE_BIT, source.ToString());
        }

        /// <summary>
        /// Converts a decimal or SqlDecimal to sbyte by truncating toward zero. It posts a warning
        /// if a fraction was dropped and rethrows overflow with the INT8 resource message.
        /// </summary>
        private static object DecimalToSInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            decimal sourceNumber;
            // The unwrapping sits outside the try, so a SQL-null SqlDecimal throws from Value
            // unchanged rather than becoming an overflow error.
            if (source is SqlDecimal)
            {
                SqlDecimal sd = ((SqlDecimal)source);
                sourceNumber = sd.Value;
            }
            else
            {
                sourceNumber = (decimal)source;
            }

            // Truncation happens before the range test, so a value just outside the fractional
            // edge still fits. For example, -128.9 truncates to -128 and succeeds with a warning,
            // while 127.99 becomes 127.
            decimal truncatedSourceNumber = Math.Truncate(sourceNumber);
            try
            {
                // The argument is already a whole number, so Convert.ToSByte only has to check the
                // range. 128 or -129 throw OverflowException here.
                object value = System.Convert.ToSByte(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    // The warning names the target by the CLR type of the result, System.SByte,
                    // rather than by a resource string.
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                // The library's overflow is replaced by a new OverflowException with the resource
                // message. The original exception is not kept as an inner exception.
                throw new OverflowException(Resources.OVERFLOW_INT8);
            }
        }

        /// <summary>
        /// Converts a decimal or SqlDecimal to byte with truncate-then-convert. Because truncation
        /// comes first, -0.5 truncates to 0 and returns 0 with a warning. -1.2 truncates to -1 and
        /// overflows.
        /// </summary>
        private static object DecimalToUInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            decimal sourceNumber;
            if (source is SqlDecimal)
            {
                SqlDecimal sd = ((SqlDecimal)source);
                sourceNumber = sd.Value;
            }
            else
            {
                sourceNumber = (decimal)source;
            }

            decimal truncatedSourceNumber = Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToByte(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                throw new OverflowException(Resources.OVERFLOW_UINT8);
            }
        }

        /// <summary>
        /// Applies the same bit mapping as DecimalToBit to a boxed double, but without a try block.
        /// The range error and anything thrown while posting a warning propagate as they are.
        /// </summary>
        private static object DoubleToBit(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            double sourceNumber = (double)source;

            // For example, 1.0 returns true, 0.75 warns and returns false, 1.9 warns and returns
            // true, and 2.0 or -0.5 throw a conversion error naming the double type.
            if (2 <= sourceNumber || 0 > sourceNumber)
            {
                throw ExceptionBuilder.CreateException(Resources.CONVERSION_ERROR, Resources.TYPE_DOUBLE, Resources.TYPE_BIT, source.ToString());
            }

            if (1 == sourceNumber)
            {
                return true;
            }

            if (0 == sourceNumber)
            {
                return false;
            }

            if (1 > sourceNumber)
            {
                ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_BIT);
                return false;
            }

            ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_BIT);
            return true;
        }

        /// <summary>
        /// Converts a boxed double to sbyte by truncating toward zero first. Convert.ToSByte throws
        /// OverflowException for out-of-range values and for NaN or infinities, and all of these
        /// are reported with the INT8 overflow message.
        /// </summary>
        private static object DoubleToSInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            double sourceNumber = (double)source;
            // Math.Truncate drops the fraction toward zero, so 3.9 becomes 3 and -3.9 becomes -3.
            // Because of this, the rounding that Convert.ToSByte would otherwise apply never comes
            // into play.
            double truncatedSourceNumber = Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToSByte(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                throw new OverflowException(Resources.OVERFLOW_INT8);
            }
        }

        /// <summary>
        /// Converts a double to byte in the same way. For example, 255.7 truncates to 255 and
        /// warns, 256.0 overflows, and -0.4 truncates to zero and returns 0 with a warning.
        /// </summary>
        private static object DoubleToUInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            double sourceNumber = (double)source;
            double truncatedSourceNumber = Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToByte(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                throw new OverflowException(Resources.OVERFLOW_UINT8);
            }
        }

        /// <summary>
        /// Applies the bit mapping to a boxed float. The ranges and warnings match DoubleToBit, and
        /// the conversion error names the single type.
        /// </summary>
        private static object SingleToBit(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            float sourceNumber = (float)source;

            if (2 <= sourceNumber || 0 > sourceNumber)
            {
                throw ExceptionBuilder.CreateException(Resources.CONVERSION_ERROR, Resources.TYPE_SINGLE, Resources.TYPE_BIT, source.ToString());
            }

            if (1 == sourceNumber)
            {
                return true;
            }

            if (0 == sourceNumber)
            {
                return false;
            }

            if (1 > sourceNumber)
            {
                ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_BIT);
                return false;
            }

            ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_BIT);
            return true;
        }

        /// <summary>
        /// Converts a boxed float to sbyte by truncating toward zero. Out-of-range or non-finite
        /// values are reported with the INT8 overflow message.
        /// </summary>
        private static object SingleToSInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            float sourceNumber = (float)source;
            // Math.Truncate has no float overload here, so the value is widened to double,
            // truncated and narrowed back. The integer part of a float is itself representable as
            // a float, so the comparison below sees only the dropped fraction.
            float truncatedSourceNumber = (float)Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToSByte(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                throw new OverflowException(Resources.OVERFLOW_INT8);
            }
        }

        /// <summary>
        /// Converts a boxed float to byte using the same widen, truncate and narrow steps. Overflow
        /// is reported with the UINT8 message.
        /// </summary>
        private static object SingleToUInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            float sourceNumber = (float)source;
            float truncatedSourceNumber = (float)Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToByte(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                throw new OverflowException(Resources.OVERFLOW_UINT8);
            }
        }


        /// <summary>
        /// Parses a string into sbyte. Input the integer parser rejects is retried as a double,
        /// which lets fractional text truncate with a warning or error instead of failing outright.
        /// </summary>
        private static object StringToSInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            string sourceString = (string)source;

            //First, try to parse it as an integer
            try
            {
                // The first parse uses NumberStyles.Float with the current culture. Whole values
                // written in that style succeed here with no warning.
                return SByte.Parse(sourceString, NumberStyles.Float);
            }
            catch (Exception)
            {
                //Fall back on Parsing it as a double
                double sourceNumber;
                // The fallback parses with the invariant culture. If it also fails, throw;
                // rethrows the exception from the first parse, not anything from TryParse.
                if (!double.TryParse(sourceString, NumberStyles.Float, CultureInfo.InvariantCulture, out sourceNumber))
                {
                    throw;
                }

                //We have a valid number!  Let's convert
                sbyte targetNumber = (SByte)sourceNumber;
                // The bounds are inclusive, so any value at or beyond 127 or -128 rethrows the
                // original parse exception, as do NaN and infinities. The unchecked cast above has
                // already run, but its result is discarded on these paths.
                if (sbyte.MaxValue <= sourceNumber ||
                    sbyte.MinValue >= sourceNumber ||
                    double.IsNaN(sourceNumber) ||
                    double.IsPositiveInfinity(sourceNumber) ||
                    double.IsNegativeInfinity(sourceNumber))
                {
                    throw;
                }

                //We might have lost some precision on the conversion.  Notify the user.
                if (sourceNumber != targetNumber)
                {
                    // The cast truncates toward zero, so "12.7" yields 12 and is reported here.
                    // PostWarningOrError receives both a warning code and an error code together
                    // with the two metadata objects. Which of the two is raised is decided inside
                    // that method, not in this file.
                    PostWarningOrError(WarningCode.FRACTIONAL_TRUNC,
                                              ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                                              sourceMetadata, targetMetadata, warningListener,
                                              Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_INT8);
                }

                // A string whose double value is already whole reaches this return without any
                // report.
                return targetNumber;
            }
        }

        /// <summary>
        /// Parses a string into byte using the same integer-then-double order as StringToSInt8.
        /// Unlike the signed version, the range test runs only when the cast changed the value.
        /// </summary>
        private static object StringToUInt8(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            string sourceString = (string)source;

            //First, try to parse it as an integer
            try
            {
                return Byte.Parse(sourceString, NumberStyles.Float);
            }
            catch (Exception)
            {
                //Fall back on Parsing it as a double
                double sourceNumber;
                if (!double.TryParse(sourceString, NumberStyles.Float, CultureInfo.InvariantCulture, out sourceNumber))
                {
                    throw;
                }

                //We have a valid number!  Let's convert
                byte targetNumber = (Byte)sourceNumber;
                // A double that equals its byte cast is whole and in range, so it is returned
                // without checks or a report.
                if (sourceNumber != targetNumber)
                {
                    // Values at or above 255 are rejected, and so is any negative value. For
                    // example, "255.5" and "-0.5" both rethrow the original parse exception,
                    // whereas DecimalToUInt8 would turn -0.5 into 0.
                    if (Byte.MaxValue <= sourceNumber ||
                        Byte.MinValue > sourceNumber ||
                        double.IsNaN(sourceNumber) ||
                        double.IsPositiveInfinity(sourceNumber) ||
                        double.IsNegativeInfinity(sourceNumber))
                    {
                        throw;
                    }

                    //We might have lost some precision on the conversion.  Notify the user.
                    PostWarningOrError(WarningCode.FRACTIONAL_TRUNC,
                                              ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                                              sourceMetadata, targetMetadata, warningListener,
                                              Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_UINT8);
                }

                return targetNumber;
            }
        }

        /// <summary>
        /// Converts directly through System.Convert without truncation handling or warnings.
        /// Floating-point sources are rounded by Convert, for example 2.5 to 2, and out-of-range
        /// values throw Convert's own OverflowException.
        /// </summary>
        private static object ToSInt8<SourceT>(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener) where SourceT : IConvertible
        {
            return System.Convert.ToSByte((SourceT)source);
        }

        /// <summary>
        /// Converts to byte through System.Convert with the same rounding and overflow behaviour as
        /// ToSInt8. The unboxing cast to SourceT throws if the boxed value is of another type.
        /// </summary>
        private static object ToUInt8<SourceT>(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener) where SourceT : IConvertible
        {
            return System.Convert.ToByte((SourceT)source);
        }
        
        //---------------------------------16 bit-------------------------------------------
        private static object DecimalToSInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            // Converts a decimal or SqlDecimal to short with the same unwrap, truncate, warn and
            // wrap-overflow steps as the 8-bit decimal converter.
            decimal sourceNumber;
            if (source is SqlDecimal)
            {
                SqlDecimal sd = ((SqlDecimal)source);
                sourceNumber = sd.Value;
            }
            else
            {
                sourceNumber = (decimal)source;
            }

            // For example, 32767.9 truncates to 32767 and warns. -32768.5 truncates to -32768 and
            // also succeeds, while 32768.1 overflows.
            decimal truncatedSourceNumber = Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToInt16(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                // Overflow is reported with the INT16 resource message, and the library exception
                // is not attached.
                throw new OverflowException(Resources.OVERFLOW_INT16);
            }
        }
        
        /// <summary>
        /// Converts a decimal or SqlDecimal to ushort by truncating and then converting. Small
        /// negative fractions such as -0.9 become 0 with a warning, and -1 or 65536 overflow with
        /// the UINT16 message.
        /// </summary>
        private static object DecimalToUInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            decimal sourceNumber;
            if (source is SqlDecimal)
            {
                SqlDecimal sd = ((SqlDecimal)source);
                sourceNumber = sd.Value;
            }
            else
            {
                sourceNumber = (decimal)source;
            }

            decimal truncatedSourceNumber = Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToUInt16(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                throw new OverflowException(Resources.OVERFLOW_UINT16);
            }
        }

        /// <summary>
        /// Converts a boxed double to short by truncating toward zero. Out-of-range values, NaN and
        /// infinities surface as the INT16 overflow message.
        /// </summary>
        private static object DoubleToSInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            double sourceNumber = (double)source;
            double truncatedSourceNumber = Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToInt16(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                throw new OverflowException(Resources.OVERFLOW_INT16);
            }
        }
        /// <summary>
        /// Converts a boxed double to ushort by truncating toward zero. For example, 65535.5
        /// becomes 65535 with a warning, and 65536.0 is reported with the UINT16 overflow message.
        /// </summary>
        private static object DoubleToUInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            double sourceNumber = (double)source;
            double truncatedSourceNumber = Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToUInt16(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                throw new OverflowException(Resources.OVERFLOW_UINT16);
            }
        }

        /// <summary>
        /// Converts a boxed float to short, widening to double only for the truncation step.
        /// Overflow is reported with the INT16 message.
        /// </summary>
        private static object SingleToSInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            float sourceNumber = (float)source;
            float truncatedSourceNumber = (float)Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToInt16(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                throw new OverflowException(Resources.OVERFLOW_INT16);
            }
        }
        /// <summary>
        /// Converts a boxed float to ushort in the same way, with overflow reported using the
        /// UINT16 message.
        /// </summary>
        private static object SingleToUInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            float sourceNumber = (float)source;
            float truncatedSourceNumber = (float)Math.Truncate(sourceNumber);
            try
            {
                object value = System.Convert.ToUInt16(truncatedSourceNumber);
                if (sourceNumber != truncatedSourceNumber)
                {
                    ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
                }
                return value;
            }
            catch (OverflowException)
            {
                throw new OverflowException(Resources.OVERFLOW_UINT16);
            }
        }



        /// <summary>
        /// Parses a string into short with an integer parse first and an invariant-culture double
        /// fallback. Fractional values are truncated and reported, and out-of-range values rethrow
        /// the first parse exception.
        /// </summary>
        private static object StringToSInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            string sourceString = (string)source;

            //First, try to parse it as an integer
            try
            {
                return Int16.Parse(sourceString, NumberStyles.Float);
            }
            catch (Exception)
            {
                //Fall back on Parsing it as a double
                double sourceNumber;
                if (!double.TryParse(sourceString, NumberStyles.Float, CultureInfo.InvariantCulture, out sourceNumber))
                {
                    throw;
                }

                //We have a valid number!  Let's convert
                short targetNumber = (Int16)sourceNumber;
                // The inclusive bounds mean any value at or beyond 32767 or -32768, as well as NaN
                // and infinities, rethrows. For example, "-5.5" passes this check and becomes -5
                // with a report.
                if (Int16.MaxValue <= sourceNumber ||
                    Int16.MinValue >= sourceNumber ||
                    double.IsNaN(sourceNumber) ||
                    double.IsPositiveInfinity(sourceNumber) ||
                    double.IsNegativeInfinity(sourceNumber))
                {
                    throw;
                }

                //We might have lost some precision on the conversion.  Notify the user.
                if (sourceNumber != targetNumber)
                {
                    PostWarningOrError(WarningCode.FRACTIONAL_TRUNC,
                                              ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                                              sourceMetadata, targetMetadata, warningListener,
                                              Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_INT16);
                }

                return targetNumber;
            }
        }

        /// <summary>
        /// Parses a string into ushort, checking the range only when the truncating cast changed
        /// the value. This mirrors StringToUInt8.
        /// </summary>
        private static object StringToUInt16(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            string sourceString = (string)source;

            //First, try to parse it as an integer
            try
            {
                return UInt16.Parse(sourceString, NumberStyles.Float);
            }
            catch (Exception)
            {
                //Fall back on Parsing it as a double
                double sourceNumber;
                if (!double.TryParse(sourceString, NumberStyles.Float, CultureInfo.InvariantCulture, out sourceNumber))
                {
                    throw;
                }

                //We have a valid number!  Let's convert
                ushort targetNumber = (UInt16)sourceNumber;
                if (sourceNumber != targetNumber)
                {
                    // Negative values and values at or above 65535 are rejected here. For example,
                    // "65534.9" becomes 65534 with a report, while "-0.1" rethrows.
                    if (UInt16.MaxValue <= sourceNumber ||
                        UInt16.MinValue > sourceNumber ||
                        double.IsNaN(sourceNumber) ||
                        double.IsPositiveInfinity(sourceNumber) ||
                        double.IsNegativeInfinity(sourceNumber))
                    {
                        throw;
                    }

                    //We might have lost some precision on the conversion.  Notify the user.
                    PostWarningOrError(WarningCode.FRACTIONAL_TRUNC,
                                              ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                                              sourceMetadata, targetMetadata, warningListener,
                                              Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_UINT16);
                }

                return targetNumber;
            }
        }

        /// <summary>
        /// Converts directly through System.Convert.ToInt16, so no truncation warning is posted and
        /// Convert's rounding and overflow rules apply.
        /// </summary>
        private static object ToSInt16<SourceT>(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener) where SourceT : IConvertible
        {
            return System.Convert.ToInt16((SourceT)source);
        }

        /// <summary>
        /// Converts directly through System.Convert.ToUInt16. Negative or too-large sources throw
        /// Convert's OverflowException unchanged.
        /// </summary>
        private static object ToUInt16<SourceT>(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener) where SourceT : IConvertible
        {
            return System.Convert.ToUInt16((SourceT)source);
        }



        //--------------------32-bit--------------------------
        private static object DecimalToSInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            // A SqlDecimal is unwrapped by calling this method again with its decimal value. As a
            // result, the warning below reports that plain decimal rather than the SqlDecimal.
            if (source is SqlDecimal)
            {
                SqlDecimal sd = ((SqlDecimal)source);
                return DecimalToSInt32(sd.Value, sourceMetadata, targetMetadata, warningListener);
            }
            
            // Unlike the 8- and 16-bit converters, there is no try here. Overflow reaches the
            // caller as Convert's own OverflowException, without a resource message.
            decimal sourceNumber = (decimal)source;
            decimal truncatedSourceNumber = Math.Truncate(sourceNumber);
            object value = System.Convert.ToInt32(truncatedSourceNumber);
            if (sourceNumber != truncatedSourceNumber)
            {
                // For example, 12.5 truncates to 12 and warns with the target named System.Int32.
                ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
            }
            return value;
            
        }

        /// <summary>
        /// Converts a decimal or SqlDecimal to uint with the same recursion and truncation as
        /// DecimalToSInt32. Values of -1 or below, and values of 4294967296 or above, throw
        /// Convert's OverflowException directly.
        /// </summary>
        private static object DecimalToUInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            if (source is SqlDecimal)
            {
                SqlDecimal sd = ((SqlDecimal)source);
                return DecimalToUInt32(sd.Value, sourceMetadata, targetMetadata, warningListener);
            }
            
            decimal sourceNumber = (decimal)source;
            decimal truncatedSourceNumber = Math.Truncate(sourceNumber);
            object value = System.Convert.ToUInt32(truncatedSourceNumber);
            if (sourceNumber != truncatedSourceNumber)
            {
                ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
            }
            return value;
        }

        /// <summary>
        /// Converts a boxed double to int by truncating toward zero. NaN, infinities and
        /// out-of-range values throw Convert's OverflowException without being wrapped.
        /// </summary>
        private static object DoubleToSInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            double sourceNumber = (double)source;
            double truncatedSourceNumber = Math.Truncate(sourceNumber);
            object value = System.Convert.ToInt32(truncatedSourceNumber);
            if (sourceNumber != truncatedSourceNumber)
            {
                ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
            }
            return value;
        }
        /// <summary>
        /// Converts a boxed double to uint. For example, -0.7 truncates to 0 and returns 0 with a
        /// warning, while -1.0 throws Convert's OverflowException.
        /// </summary>
        private static object DoubleToUInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            double sourceNumber = (double)source;
            double truncatedSourceNumber = Math.Truncate(sourceNumber);
            object value = System.Convert.ToUInt32(truncatedSourceNumber);
            if (sourceNumber != truncatedSourceNumber)
            {
                ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
            }
            return value;
        }

        /// <summary>
        /// Converts a boxed float to int, widening to double for truncation. Overflow propagates
        /// unwrapped.
        /// </summary>
        private static object SingleToSInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            float sourceNumber = (float)source;
            float truncatedSourceNumber = (float)Math.Truncate(sourceNumber);
            object value = System.Convert.ToInt32(truncatedSourceNumber);
            if (sourceNumber != truncatedSourceNumber)
            {
                ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
            }
            return value;
        }
        /// <summary>
        /// Converts a boxed float to uint in the same way. Negative values below -1 after
        /// truncation, and values too large for uint, throw from Convert.
        /// </summary>
        private static object SingleToUInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            float sourceNumber = (float)source;
            float truncatedSourceNumber = (float)Math.Truncate(sourceNumber);
            object value = System.Convert.ToUInt32(truncatedSourceNumber);
            if (sourceNumber != truncatedSourceNumber)
            {
                ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC, Resources.FRACTIONAL_TRUNC, source, value.GetType().ToString());
            }
            return value;
        }



        /// <summary>
        /// Parses a string into int with an integer parse first and an invariant-culture double
        /// fallback. Fractional input is truncated and reported, and out-of-range input rethrows
        /// the first parse exception.
        /// </summary>
        private static object StringToSInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            string sourceString = (string)source;

            //First, try to parse it as an integer
            try
            {
                return Int32.Parse(sourceString, NumberStyles.Float);
            }
            catch (Exception)
            {
                //Fall back on Parsing it as a double
                double sourceNumber;
                if (!double.TryParse(sourceString, NumberStyles.Float, CultureInfo.InvariantCulture, out sourceNumber))
                {
                    throw;
                }

                //We have a valid number!  Let's convert
                int targetNumber = (Int32)sourceNumber;
                // The bounds are inclusive. For example, "2147483646.5" becomes 2147483646 with a
                // report, while "2147483647.5" rethrows.
                if (Int32.MaxValue <= sourceNumber ||
                    Int32.MinValue >= sourceNumber ||
                    double.IsNaN(sourceNumber) ||
                    double.IsPositiveInfinity(sourceNumber) ||
                    double.IsNegativeInfinity(sourceNumber))
                {
                    throw;
                }

                //We might have lost some precision on the conversion.  Notify the user.
                if (sourceNumber != targetNumber)
                {
                    PostWarningOrError(WarningCode.FRACTIONAL_TRUNC,
                                              ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                                              sourceMetadata, targetMetadata, warningListener,
                                              Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_INT32);
                }

                return targetNumber;
            }
        }

        /// <summary>
        /// Parses a string into uint, applying the range test only when the truncating cast changed
        /// the value.
        /// </summary>
        private static object StringToUInt32(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener)
        {
            string sourceString = (string)source;

            //First, try to parse it as an integer
            try
            {
                return UInt32.Parse(sourceString, NumberStyles.Float);
            }
            catch (Exception)
            {
                //Fall back on Parsing it as a double
                double sourceNumber;
                if (!double.TryParse(sourceString, NumberStyles.Float, CultureInfo.InvariantCulture, out sourceNumber))
                {
                    throw;
                }

                //We have a valid number!  Let's convert
                uint targetNumber = (UInt32)sourceNumber;
                if (sourceNumber != targetNumber)
                {
                    // Besides the explicit checks for negative values, values at or above the
                    // maximum and non-finite values, a cast result of 0 from a source above 1 is
                    // also treated as out of range. For example, "3.5" becomes 3 with a report,
                    // while "-0.5" rethrows.
                    if ((0 == targetNumber && 1 < sourceNumber) ||
                        UInt32.MaxValue <= sourceNumber ||
                        0 > sourceNumber ||
                        double.IsNaN(sourceNumber) ||
                        double.IsPositiveInfinity(sourceNumber) ||
                        double.IsNegativeInfinity(sourceNumber))
                    {
                        throw;
                    }

                    //We might have lost some precision on the conversion.  Notify the user.
                    PostWarningOrError(WarningCode.FRACTIONAL_TRUNC,
                                              ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
                                              sourceMetadata, targetMetadata, warningListener,
                                              Resources.FRACTIONAL_TRUNC, source, Resources.TYPE_UINT32);
                }

                return targetNumber;
            }
        }

        /// <summary>
        /// Converts directly through System.Convert.ToInt32. Rounding, overflow and format errors
        /// follow Convert, and no warning is posted.
        /// </summary>
        private static object ToSInt32<SourceT>(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener) where SourceT : IConvertible
        {
            return System.Convert.ToInt32((SourceT)source);
        }

        /// <summary>
        /// Converts directly through System.Convert.ToUInt32, with the same behaviour as the other
        /// generic converters: no truncation warning, and Convert's exceptions are passed through.
        /// </summary>
        private static object ToUInt32<SourceT>(object source, TypeMetadata sourceMetadata, TypeMetadata targetMetadata, IWarningListener warningListener) where SourceT : IConvertible
        {
            return System.Convert.ToUInt32((SourceT)source);
        }
    }
}
