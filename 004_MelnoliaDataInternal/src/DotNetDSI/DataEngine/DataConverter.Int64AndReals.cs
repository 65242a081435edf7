/*
 * Converts boxed source values into 64-bit integers, day-time and year-month intervals, single and
 * double floats, and decimals, as private static methods of DataConverter that share one
 * signature: the source object, source and target TypeMetadata, and an IWarningListener. The
 * decimal-source methods unwrap a SqlDecimal into its decimal Value and call themselves again.
 * Each method then casts the boxed source to the exact CLR type it expects, so a mismatched type
 * raises InvalidCastException. Dropped fractional digits are reported as FRACTIONAL_TRUNC through
 * ExceptionBuilder.PostWarning or PostWarningOrError, and the shortened result is still returned.
 * Several methods turn an OverflowException into one carrying an Int64, UInt64 or interval-field
 * message, and none of them keeps state between calls.
 */
using System;
using System.Data.SqlTypes;
using System.Globalization;
using System.Resources;
using Melnolia.Data.Internal.DotNetDSI;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
  public partial class DataConverter
  {
    // Integral types

    private static object DecimalToSInt64(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      // A SqlDecimal is unwrapped to its decimal Value and this method runs again, so the code
      // below only ever sees a boxed System.Decimal.
      if (source is SqlDecimal)
      {
        return DecimalToSInt64(((SqlDecimal)source).Value, sourceMetadata, targetMetadata, warningListener);
      }

      decimal decimalSource = (decimal)source;
      // Math.Truncate drops the fraction toward zero, so 12.7 becomes 12 and -12.7 becomes -12.
      // The value is already integral, so Convert.ToInt64 does no rounding of its own. A value
      // outside the Int64 range makes Convert.ToInt64 throw an OverflowException, which this
      // method does not catch.
      decimal decimalData = System.Math.Truncate(decimalSource);
      object convertedData = System.Convert.ToInt64(decimalData);

      // The warning is posted only when truncation changed the value. For 12.7 the listener
      // receives the original source and the type name System.Int64, and 12 is still returned.
      if (decimalSource != decimalData)
      {
        ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
          Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC, source, convertedData.GetType().ToString());
      }

      return convertedData;
    }

    private static object DecimalToUInt64(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      // Same flow as DecimalToSInt64, with UInt64 as the target.
      if (source is SqlDecimal)
      {
        return DecimalToUInt64(((SqlDecimal)source).Value, sourceMetadata, targetMetadata, warningListener);
      }

      decimal decimalSource = (decimal)source;
      decimal decimalData = System.Math.Truncate(decimalSource);
      // A truncated value below zero, such as -3.2 giving -3, makes Convert.ToUInt64 throw
      // OverflowException. By contrast, -0.4 truncates to zero and converts to 0 with a fractional
      // warning.
      object convertedData = System.Convert.ToUInt64(decimalData);

      if (decimalSource != decimalData)
      {
        ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
          Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC, source, convertedData.GetType().ToString());
      }

      return convertedData;
    }

    private static object DoubleToSInt64(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      System.Double doubleSource = (System.Double)source;
      // Truncating first means the conversion sees an integral value. Convert.ToInt64(double)
      // would otherwise round to nearest and turn 2.7 into 3 instead of 2.
      System.Double dblData = (System.Double)System.Math.Truncate(doubleSource);
      object convertedData;

      // NaN, infinities and values beyond the Int64 range make Convert.ToInt64 throw
      // OverflowException. The catch replaces it with one carrying the OVERFLOW_INT64 resource
      // message, and no truncation warning is posted for such values.
      try
      {
        convertedData = System.Convert.ToInt64(dblData);

        if (doubleSource != dblData)
        {
          ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
            Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC, source, convertedData.GetType().ToString());
        }
        return convertedData;
      }
      catch (System.OverflowException)
      {
        throw new System.OverflowException(Melnolia.Data.Internal.DotNetDSI.Properties.Resources.OVERFLOW_INT64);
      }
    }

    private static object DoubleToUInt64(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      System.Double doubleSource = (System.Double)source;
      System.Double dblData = (System.Double)System.Math.Truncate(doubleSource);
      object convertedData;

      try
      {
        // Any truncated value below zero overflows here, so -1.5 fails. However, -0.5 truncates to
        // zero and returns 0 with a warning, because the source still differs from the truncated
        // value.
        convertedData = System.Convert.ToUInt64(dblData);

        if (doubleSource != dblData)
        {
          ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
            Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC, source, convertedData.GetType().ToString());
        }
        return convertedData;
      }
      catch (System.OverflowException)
      {
        throw new System.OverflowException(Melnolia.Data.Internal.DotNetDSI.Properties.Resources.OVERFLOW_UINT64);
      }
    }

    private static object SingleToSInt64(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      System.Single singleSource = (System.Single)source;
      // The float is widened to double for Math.Truncate and then narrowed back. The whole part of
      // a float is itself representable as a float, so the round trip loses nothing, and the
      // comparison below detects only the dropped fraction.
      System.Single singleData = ((System.Single)(System.Math.Truncate((System.Double)singleSource)));
      object convertedData;

      try
      {
        // Convert.ToInt64(float) goes through double. Out-of-range, NaN or infinite input throws
        // OverflowException, which the catch converts as in DoubleToSInt64.
        convertedData = System.Convert.ToInt64(singleData);

        if (singleSource != singleData)
        {
          ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
            Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC, source, convertedData.GetType().ToString());
        }
        return convertedData;
      }
      catch (System.OverflowException)
      {
        throw new System.OverflowException(Melnolia.Data.Internal.DotNetDSI.Properties.Resources.OVERFLOW_INT64);
      }
    }

    private static object SingleToUInt64(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      System.Single singleSource = (System.Single)source;
      // Same truncation as SingleToSInt64, with the UInt64 limits and overflow message applied.
      System.Single singleData = ((System.Single)(System.Math.Truncate((System.Double)singleSource)));
      object convertedData;

      try
      {
        convertedData = System.Convert.ToUInt64(singleData);

        if (singleSource != singleData)
        {
          ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
            Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC, source, convertedData.GetType().ToString());
        }
        return convertedData;
      }
      catch (System.OverflowException)
      {
        throw new System.OverflowException(Melnolia.Data.Internal.DotNetDSI.Properties.Resources.OVERFLOW_UINT64);
      }
    }

    private static object StringToSInt64(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      System.String srcString = (System.String)source;
      try
      {
        // The first attempt parses with the current culture and NumberStyles.Float, which allows a
        // sign, a decimal point and an exponent. Text it accepts as an exact Int64 is returned
        // with no warning.
        return Int64.Parse(srcString, NumberStyles.Float);
      }
      catch (System.Exception)
      {
        // Any failure, such as a fractional value like "12.7" or a culture mismatch, falls back to
        // a double parse with the invariant culture. If that also fails, the original exception
        // from Int64.Parse is rethrown.
        double srcValue;
        if (!Double.TryParse(srcString, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out srcValue))
          throw;

        // The cast truncates toward zero, so 12.7 gives 12 and -3.9 gives -3.
        long trunc = (long)srcValue;
        // NaN compares false against both bounds, so it needs its own test. The bounds use >= and
        // <= because (double)Int64.MaxValue is 2^63, which is already past the largest long. Each
        // of these cases rethrows the original parse exception instead of returning the cast
        // result.
        if (
              srcValue >= Int64.MaxValue
          || srcValue <= Int64.MinValue
          || Double.IsNaN(srcValue)
          || Double.IsPositiveInfinity(srcValue)
          || Double.IsNegativeInfinity(srcValue))
          throw;

        // For "12.7" the parsed 12.7 differs from 12. PostWarningOrError then receives the
        // FRACTIONAL_TRUNC warning code, the DIAG_STR_RIGHT_TRUNC_ERR error code and both
        // metadata, and 12 is returned once that call completes.
        if (srcValue != trunc)
        {
          PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
            sourceMetadata, targetMetadata, warningListener, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
            source, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_INT64);
        }
        return trunc;
      }
    }

    private static object StringToUInt64(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      System.String srcString = (System.String)source;
      try
      {
        // Same first attempt as StringToSInt64, parsed against the UInt64 range.
        return UInt64.Parse(srcString, NumberStyles.Float);
      }
      catch (System.Exception)
      {
        // Text that UInt64.Parse rejects, such as "7.25", is parsed again as an invariant-culture
        // double. Text that cannot be parsed either way rethrows the first exception.
        double srcValue;
        if (!Double.TryParse(srcString, NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out srcValue))
          throw;

        // (double)UInt64.MaxValue rounds up to 2^64, which does not fit in a ulong, so the upper
        // bound is tested with >= before the cast.
        if (srcValue >= UInt64.MaxValue)
          throw;

        ulong trunc = (ulong)srcValue;
        // The remaining range checks run only when the cast changed the value. A negative fraction such as
        // "-0.5" is rejected here because it is below zero. A large value whose cast result is
        // zero, when the source is above one, is also treated as not fitting.
        if (srcValue != trunc)
        {
          if ((0 == trunc && 1 < srcValue)
            || (0 > srcValue || Double.IsNaN(srcValue) || Double.IsPositiveInfinity(srcValue) || Double.IsNegativeInfinity(srcValue)))
            throw;

          PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR,
            sourceMetadata, targetMetadata, warningListener, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
            source, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_UINT64);
        }
        // For "7.25" trunc is 7, the truncation is reported as in StringToSInt64 with the UInt64
        // type name, and 7 is returned.
        return trunc;
      }
    }

    private static object ToSInt64<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      // The cast requires the source to be exactly a SourceT. Convert then uses the value's
      // IConvertible conversion, which rounds floating and decimal sources instead of truncating
      // them. It also throws an uncaught OverflowException outside the Int64 range.
      return System.Convert.ToInt64((SourceT)source);
    }

    private static object ToUInt64<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      // Same as ToSInt64, but negative sources and values above UInt64.MaxValue throw
      // OverflowException.
      return System.Convert.ToUInt64((SourceT)source);
    }

    // Interval types

    private static object ToIntervalDay<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      try
      {
        // Convert.ToInt64 yields the signed count. Floating sources are rounded rather than
        // truncated, and no fractional warning is posted here.
        long convertedData = System.Convert.ToInt64((SourceT)source);
        // The magnitude goes into the span and the sign is kept separately in IsNegative, so -5
        // becomes a span of 5 with IsNegative set. Math.Abs(Int64.MinValue) and magnitudes above
        // UInt32.MaxValue throw OverflowException, which the catch turns into an interval-field
        // overflow naming the target type and its interval precision.
        DSITimeSpan convData = new DSITimeSpan(System.Convert.ToUInt32(System.Math.Abs(convertedData)), 0);

        if (convertedData < (Int64)0)
        {
          convData.IsNegative = true;
        }

        // The check against the target metadata runs after IsNegative is set, so it sees the final
        // signed span before it is returned.
        CheckLeadingDay(convData, targetMetadata);
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    private static object ToIntervalHour<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      try
      {
        long convertedData = System.Convert.ToInt64((SourceT)source);
        // Same steps as ToIntervalDay, with the magnitude as the second constructor argument and
        // CheckLeadingHour as the check.
        DSITimeSpan convData = new DSITimeSpan(0, System.Convert.ToUInt32(System.Math.Abs(convertedData)));

        if (convertedData < (Int64)0)
        {
          convData.IsNegative = true;
        }

        CheckLeadingHour(convData, targetMetadata);
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    private static object ToIntervalMinute<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      try
      {
        long convertedData = System.Convert.ToInt64((SourceT)source);
        // Same steps, using the four-argument DSITimeSpan constructor with the magnitude second
        // and CheckLeadingMinute as the check.
        DSITimeSpan convData = new DSITimeSpan(0, System.Convert.ToUInt32(System.Math.Abs(convertedData)), 0, 0);

        if (convertedData < (Int64)0)
        {
          convData.IsNegative = true;
        }

        CheckLeadingMinute(convData, targetMetadata);
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    private static object ToIntervalSecond<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      try
      {
        long convertedData = System.Convert.ToInt64((SourceT)source);
        // Same steps, with the magnitude as the third of four DSITimeSpan arguments and
        // CheckLeadingSecond as the check.
        DSITimeSpan convData = new DSITimeSpan(0, 0, System.Convert.ToUInt32(System.Math.Abs(convertedData)), 0);

        if (convertedData < (Int64)0)
        {
          convData.IsNegative = true;
        }

        CheckLeadingSecond(convData, targetMetadata);
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    private static object ToIntervalMonth<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      try
      {
        long convertedData = System.Convert.ToInt64((SourceT)source);
        // Year-month targets use DSIMonthSpan, with the magnitude as the second argument. The sign
        // is handled as in ToIntervalDay.
        DSIMonthSpan convData = new DSIMonthSpan(0, System.Convert.ToUInt32(System.Math.Abs(convertedData)));

        if (convertedData < (Int64)0)
        {
          convData.IsNegative = true;
        }

        CheckLeadingMonth(convData, targetMetadata);
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }


    private static object ToIntervalYear<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      try
      {
        long convertedData = System.Convert.ToInt64((SourceT)source);
        // For years the magnitude is the first DSIMonthSpan argument, and overflow handling
        // matches the other interval converters.
        DSIMonthSpan convData =
          new DSIMonthSpan(System.Convert.ToUInt32(System.Math.Abs(convertedData)), 0);

        if (convertedData < (Int64)0)
        {
          convData.IsNegative = true;
        }

        CheckLeadingYear(convData, targetMetadata);
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    private static object DecimalToSingle(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      // A SqlDecimal converts through SqlSingle, while a plain decimal goes through ToSingle.
      // Neither path posts a warning for digits the float cannot hold.
      if (source is SqlDecimal)
      {
        return ((SqlDecimal)source).ToSqlSingle().Value;
      }

      return ToSingle<decimal>(source, sourceMetadata, targetMetadata, warningListener);
    }

    private static object DecimalToIntervalSecond(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      if (source is SqlDecimal)
      {
        return DecimalToIntervalSecond(((SqlDecimal)source).Value, sourceMetadata, targetMetadata, warningListener);
      }

      // The sign is recorded on the span and the value is negated up front, so all later
      // arithmetic works on a non-negative magnitude.
      DSITimeSpan dsiTimeStampObject = new DSITimeSpan();
      decimal decimalData = (decimal)source;
      if (decimalData < 0)
      {
        dsiTimeStampObject.IsNegative = true;
        decimalData = -decimalData;
      }

      try
      {
        // For 12.345 with a target Precision of 2, the whole part is 12. The fraction 0.345 is
        // scaled by 100 to 34.5, and truncation keeps 34 fractional units.
        decimal integerDecimalData = System.Math.Truncate(decimalData);
        decimal fractionDecimalData = decimalData - integerDecimalData;
        // Math.Pow returns a double that is converted to decimal. A Precision of 0 gives a factor
        // of 1, so every fractional second is dropped.
        decimal tempFraction = fractionDecimalData * (decimal)System.Math.Pow(10, targetMetadata.Precision);
        decimal truncatedFraction = System.Math.Truncate(tempFraction);

        // Whole seconds above UInt32.MaxValue throw OverflowException here, which the catch turns
        // into the interval-field overflow.
        dsiTimeStampObject.Second = System.Convert.ToUInt32(integerDecimalData);
        dsiTimeStampObject.Fraction = System.Convert.ToUInt32(truncatedFraction);

        // The leading-field check runs before the fraction warning, so if the check throws, no
        // truncation is reported.
        CheckLeadingSecond(dsiTimeStampObject, targetMetadata);

        // For 12.345 at precision 2, 34.5 differs from 34, so the truncation goes to
        // PostWarningOrError with the DIAG_INTERVAL_OVERFLOW error code. The span returned holds
        // 12 seconds and 34 fractional units.
        if (!tempFraction.Equals(truncatedFraction))
        {
          PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW,
            sourceMetadata, targetMetadata, warningListener, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
            source, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_SECOND);
        }

        return dsiTimeStampObject;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    private static object DecimalToIntervalMinute(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      if (source is SqlDecimal)
      {
        return DecimalToIntervalMinute(((SqlDecimal)source).Value, sourceMetadata, targetMetadata, warningListener);
      }

      decimal decimalData = (decimal)source;
      // Truncation toward zero keeps the sign, so -7.5 becomes -7 and yields a span of 7 minutes
      // with IsNegative set.
      decimal convertedDecimal = System.Math.Truncate(decimalData);

      try
      {
        // Math.Abs of a decimal cannot overflow, so only magnitudes above UInt32.MaxValue make
        // Convert.ToUInt32 throw.
        DSITimeSpan convData = new DSITimeSpan(0, System.Convert.ToUInt32(System.Math.Abs((convertedDecimal))), 0, 0);

        if (convertedDecimal < 0)
        {
          convData.IsNegative = true;
        }

        CheckLeadingMinute(convData, targetMetadata);

        // As in DecimalToIntervalSecond, the truncation is reported only after the leading-field
        // check passes, here with the TYPE_MINUTE name.
        if (!decimalData.Equals(convertedDecimal))
        {
          PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW,
            sourceMetadata, targetMetadata, warningListener, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
            source, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_MINUTE);
        }
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    private static object DecimalToIntervalHour(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      if (source is SqlDecimal)
      {
        return DecimalToIntervalHour(((SqlDecimal)source).Value, sourceMetadata, targetMetadata, warningListener);
      }

      decimal decimalData = (decimal)source;
      decimal convertedDecimal = System.Math.Truncate(decimalData);

      try
      {
        // The hour magnitude is the first argument of the four-argument constructor. The checks
        // and the reporting order are the same as in DecimalToIntervalMinute.
        DSITimeSpan convData =
          new DSITimeSpan(System.Convert.ToUInt32(System.Math.Abs(convertedDecimal)), 0, 0, 0);

        if (convertedDecimal < 0)
        {
          convData.IsNegative = true;
        }

        CheckLeadingHour(convData, targetMetadata);

        if (!decimalData.Equals(convertedDecimal))
        {
          PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW,
            sourceMetadata, targetMetadata, warningListener, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
            source, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_HOUR);
        }
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    private static object DecimalToIntervalDay(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      if (source is SqlDecimal)
      {
        return DecimalToIntervalDay(((SqlDecimal)source).Value, sourceMetadata, targetMetadata, warningListener);
      }

      decimal decimalData = (decimal)source;
      decimal convertedDecimal = System.Math.Truncate(decimalData);

      // Here the truncation is reported before any range work, so a fractional value that then
      // overflows has already posted its warning when the interval-field overflow is thrown. For
      // example, 3.9 reports truncation and yields a span of 3 days.
      if (!decimalData.Equals(convertedDecimal))
      {
        PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW,
          sourceMetadata, targetMetadata, warningListener, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
          source, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_DAY);
      }

      try
      {
        DSITimeSpan convData = new DSITimeSpan(System.Convert.ToUInt32(System.Math.Abs(convertedDecimal)), 0);

        if (convertedDecimal < 0)
        {
          convData.IsNegative = true;
        }

        CheckLeadingDay(convData, targetMetadata);
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    private static object DecimalToIntervalMonth(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      if (source is SqlDecimal)
      {
        return DecimalToIntervalMonth(((SqlDecimal)source).Value, sourceMetadata, targetMetadata, warningListener);
      }

      decimal decimalData = (decimal)source;
      decimal convertedDecimal = System.Math.Truncate(decimalData);

      // Same order as DecimalToIntervalDay, with the month magnitude as the second DSIMonthSpan
      // argument.
      if (!decimalData.Equals(convertedDecimal))
      {
        PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW,
          sourceMetadata, targetMetadata, warningListener, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
          source, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_MONTH);
      }

      try
      {
        DSIMonthSpan convData = new DSIMonthSpan(0, System.Convert.ToUInt32(System.Math.Abs(convertedDecimal)));

        if (convertedDecimal < 0)
        {
          convData.IsNegative = true;
        }

        CheckLeadingMonth(convData, targetMetadata);
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    private static object DecimalToIntervalYear(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      if (source is SqlDecimal)
      {
        return DecimalToIntervalYear(((SqlDecimal)source).Value, sourceMetadata, targetMetadata, warningListener);
      }

      decimal decimalData = (decimal)source;
      decimal convertedDecimal = System.Math.Truncate(decimalData);

      // Same order again, with years as the first DSIMonthSpan argument.
      if (!decimalData.Equals(convertedDecimal))
      {
        PostWarningOrError(WarningCode.FRACTIONAL_TRUNC, ErrorCode.DIAG_INTERVAL_OVERFLOW,
          sourceMetadata, targetMetadata, warningListener, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
          source, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_YEAR);
      }

      try
      {
        DSIMonthSpan convData = new DSIMonthSpan(System.Convert.ToUInt32(System.Math.Abs(convertedDecimal)), 0);

        if (convertedDecimal < 0)
        {
          convData.IsNegative = true;
        }

        CheckLeadingYear(convData, targetMetadata);
        return convData;
      }
      catch (System.OverflowException)
      {
        throw ExceptionBuilder.CreateException(
          ErrorCode.DIAG_INTERVAL_OVERFLOW, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.INTERVAL_FIELD_OVERFLOW,
          targetMetadata.Type, targetMetadata.LengthOrIntervalPrecision.ToString());
      }
    }

    // Floating point

    private static object StringToSingle(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      // Upper-casing lets the special tokens match in any letter case, such as "inf" or "NaN". Any
      // other text goes to Convert.ToSingle, which parses with the invariant culture.
      System.String convertedData = ((System.String)source).ToUpper();
      // Only the whole string is compared, so padded text such as " inf" does not match a token
      // and goes to Convert.ToSingle instead.
      if ((0 == convertedData.CompareTo("INF")) ||
       (0 == convertedData.CompareTo("+INF")) ||
       (0 == convertedData.CompareTo("INFINITY")) ||
       (0 == convertedData.CompareTo("+INFINITY")))
      {
        return System.Single.PositiveInfinity;
      }
      else if ((0 == convertedData.CompareTo("-INF")) ||
       (0 == convertedData.CompareTo("-INFINITY")))
      {
        return System.Single.NegativeInfinity;
      }
      else if (0 == convertedData.CompareTo("NAN"))
      {
        return System.Single.NaN;
      }
      else
      {
        // Convert.ToSingle throws FormatException for text that is not a number. It rounds other
        // values to the nearest float, and that rounding is not reported.
        return System.Convert.ToSingle(convertedData, CultureInfo.InvariantCulture);
      }
    }

    private static object ToSingle<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      // The conversion goes through the source's IConvertible implementation and posts no warning
      // when the float cannot hold every digit of the source.
      return System.Convert.ToSingle((SourceT)source);
    }

    private static object DecimalToDouble(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      if (source is SqlDecimal)
      {
        return ((SqlDecimal)source).ToDouble();
      }

      return ToDouble<decimal>(source, sourceMetadata, targetMetadata, warningListener);
    }

    private static object StringToDouble(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      // This accepts the same special tokens as StringToSingle. Other text is parsed as a double
      // with the invariant culture.
      System.String convertedData = ((System.String)source).ToUpper();

      if ((0 == convertedData.CompareTo("INF")) ||
       (0 == convertedData.CompareTo("+INF")) ||
       (0 == convertedData.CompareTo("INFINITY")) ||
       (0 == convertedData.CompareTo("+INFINITY")))
      {
        return System.Double.PositiveInfinity;
      }
      else if ((0 == convertedData.CompareTo("-INF")) ||
       (0 == convertedData.CompareTo("-INFINITY")))
      {
        return System.Double.NegativeInfinity;
      }
      else if (0 == convertedData.CompareTo("NAN"))
      {
        return System.Double.NaN;
      }
      else
      {
        // Parsing works on the upper-cased text, which the invariant parser reads the same way;
        // for example, "1e5" arrives as "1E5".
        return System.Convert.ToDouble(convertedData, CultureInfo.InvariantCulture);
      }
    }

    private static object ToDouble<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      // The conversion goes through IConvertible, so the cast to SourceT must match the boxed type
      // exactly.
      return System.Convert.ToDouble((SourceT)source);
    }

    // Exact numeric types

    private static object ToDecimal<SourceT>(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener) where SourceT : IConvertible
    {
      // No scale check against the target metadata is made here and no warning is posted. An
      // OverflowException from an out-of-range source propagates to the caller.
      return System.Convert.ToDecimal((SourceT)source);
    }

    private static object ToDecimalSingle(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      float singleValue = (float)source;

      // Convert.ToDecimal(float) keeps at most seven significant digits. It throws
      // OverflowException for NaN, infinities and values beyond the decimal range, and that
      // exception is not caught here.
      decimal convertedValue = System.Convert.ToDecimal(singleValue);
      bool truncated = false;

      // Element 3 of decimal.GetBits holds the scale in bits 16 to 23, and shifting by 16 then
      // masking with 0x1f reads it. For example, 1.2345m yields 4.
      uint scale = (uint)(decimal.GetBits(convertedValue)[3] >> 16) & 0x001f;

      // With a target Scale of 2, tenth is 100 and 1.2345 times 100 is 123.45. Truncation gives
      // 123, the nonzero remainder 0.45 posts the warning, and dividing by 100 gives 1.23.
      if (scale > targetMetadata.Scale)
      {
        decimal tenth = new decimal(System.Math.Pow(10, targetMetadata.Scale));
        decimal tempValue = convertedValue * tenth;
        convertedValue = System.Math.Truncate(tempValue);

        if (0 != tempValue - convertedValue)
        {
          ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
            Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
            singleValue, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_DECIMAL);
          truncated = true;
        }

        convertedValue /= tenth;
      }

      // When the scale step cut nothing, the round trip back to float still catches digits lost by
      // Convert.ToDecimal itself. The truncated flag keeps the warning from being posted twice,
      // and this method only ever calls PostWarning, never PostWarningOrError.
      if (false == truncated)
      {
        if (singleValue != (float)convertedValue)
        {
          ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
            Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
            singleValue, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_DECIMAL);
        }
      }

      return convertedValue;
    }

    private static object ToDecimalDouble(
      object source,
      TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata,
      IWarningListener warningListener)
    {
      double doubleValue = (double)source;

      // Convert.ToDecimal(double) keeps at most 15 significant digits. It fails the same way as
      // the float version for NaN, infinities and out-of-range values.
      decimal convertedValue = System.Convert.ToDecimal(doubleValue);
      bool truncated = false;

      uint scale = (uint)(decimal.GetBits(convertedValue)[3] >> 16) & 0x001f;

      // Same scale trimming as ToDecimalSingle. For 0.125 with a target Scale of 1, 0.125 times 10
      // is 1.25 and truncation gives 1. The 0.25 remainder posts a warning, and the result is 0.1.
      if (scale > targetMetadata.Scale)
      {
        decimal tenth = new decimal(System.Math.Pow(10, targetMetadata.Scale));
        decimal tempValue = convertedValue * tenth;
        convertedValue = System.Math.Truncate(tempValue);

        if (0 != tempValue - convertedValue)
        {
          ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
            Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
            doubleValue, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_DECIMAL);
          truncated = true;
        }

        convertedValue /= tenth;
      }

      if (false == truncated)
      {
        // The round trip back to double catches digits that Convert.ToDecimal dropped when the
        // scale step made no cut.
        if (doubleValue != (double)convertedValue)
        {
          ExceptionBuilder.PostWarning(warningListener, WarningCode.FRACTIONAL_TRUNC,
            Melnolia.Data.Internal.DotNetDSI.Properties.Resources.FRACTIONAL_TRUNC,
            doubleValue, Melnolia.Data.Internal.DotNetDSI.Properties.Resources.TYPE_DECIMAL);
        }
      }

      return convertedValue;
    }
  }
}
