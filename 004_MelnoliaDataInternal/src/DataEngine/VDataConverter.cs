/*
 * Extends the DSI data converter with conversions to and from VType wrappers, plus two
 * server-specific cases. GetCustomConvertDelegate checks the source's UserDataType first: a
 * nonzero value means a VType, which is turned into a string by itself, unwrapped, or unwrapped
 * and then given a standard conversion. Otherwise it handles a VType target, interval to time, and
 * character to DateTimeOffset. DateTimeOffset parsing uses format lists per fractional precision,
 * cached in a static array shared across threads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;

namespace Melnolia.Data.Internal.DataEngine
{
  internal sealed class VDataConverter : DataConverter
  {
    private const int MaxTimePrecision = 7;
    /// <summary>
    /// The index is the number of fractional-second digits, 0 through 7; getDateTimeFormats fills
    /// each slot on first use.
    /// </summary>
    private static string[][] format_list = new string[MaxTimePrecision + 1][];
    private static string[] baseFormats = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
    ///////////////////////////////////////////////////////////////////////////////////////////////////////
    // Convert delegates

    private static readonly DataConverter.ConvertDelegate VTypeToNativeDel = VTypeToNative;

    private static readonly DataConverter.ConvertDelegate VTypeToStringDel = VTypeToString;

    private static readonly DataConverter.ConvertDelegate VTypeToOtherDel = VTypeToOther;

    private static readonly DataConverter.ConvertDelegate OtherToVTypeDel = OtherToVType;

    internal static readonly VDataConverter Instance = new VDataConverter();

    protected override object DoConvertToDefaultType(object srcData, TypeMetadata srcMetadata)
    {
      // A nonzero UserDataType marks the value as a VType, so its NativeValue serves as the
      // default representation.
      if (srcMetadata.UserDataType != 0)
      {
        return ((VType)srcData).NativeValue;
      }
      return base.DoConvertToDefaultType(srcData, srcMetadata);
    }

    protected override ConvertDelegate GetCustomConvertDelegate(TypeMetadata sourceMetadata, TypeMetadata targetMetadata)
    {
      if (sourceMetadata.UserDataType != 0)
      {
        if (targetMetadata.IsCharacterType)
        {
          // Avoid long conversion chain and all the memory allocations that come with it.
          // We want to convert to string - let VType do it itself.
          return VTypeToStringDel;
        }
        else if (VType.IsWrapperFor(sourceMetadata.UserDataType, targetMetadata.Type))
        {
          // Wrapper targets take the native value as it is; the next case still runs a standard
          // conversion on it.
          return VTypeToNativeDel;
        }
        else if (DataConverter.GetStandardConversion(sourceMetadata, targetMetadata) != null)
        {
          // Native conversion exists.
          return VTypeToOtherDel;
        }
      }
      else
      {
        // A VType target is produced only when a standard conversion to it exists; otherwise the
        // later checks apply.
        if (targetMetadata.UserDataType != 0 && DataConverter.GetStandardConversion(sourceMetadata, targetMetadata) != null)
        {
          // Native to VType conversion.
          return OtherToVTypeDel;
        }
        else if (targetMetadata.Type == SqlType.Type_Time && sourceMetadata.IsIntervalType)
        {
          return IntervalToTime;
        }
        else if (targetMetadata.Type == SqlType.DateTimeOffset)
        {
          // The server gives us char strings. We need to convert them to DateTimeOffset.
          if (sourceMetadata.IsCharacterType || sourceMetadata.IsWideCharacterType)
          {
            return CharToDateTimeOffset;
          }
        }
      }
      return null;
    }

    static string[] getDateTimeFormats(int len)
    {
      // An out-of-range precision gives null, which the two-argument overload skips.
      if (len < 0 || len > MaxTimePrecision)
        return null;

      if (format_list[len] == null)
      {
        List<String> formats = new List<string>();
        var decimal_format = string.Empty;
        // For example, len 3 gives ".FFF", so the slot holds each base format with ".FFF", ".FFF
        // zz" and ".FFF zzz" appended.
        if (len > 0)
          decimal_format = "." + new string('F', len);

        foreach (var baseFormat in baseFormats)
        {
          formats.Add(baseFormat + decimal_format);
          formats.Add(baseFormat + decimal_format + " zz");
          formats.Add(baseFormat + decimal_format + " zzz");
        }

        //One thread needs to update the array
        lock (format_list)
        {
          if (format_list[len] == null)
            format_list[len] = formats.ToArray();
        }
      }

      return format_list[len];
    }   // static string[] getDateTimeFormats(sourceLen)


    static string[] getDateTimeFormats(int sourceLen, int descLen)
    {
      List<string> formats = new List<string>();
      string[] teststr;
      teststr = getDateTimeFormats(sourceLen);

      string[] teststr2 = null;
      // When both precisions are equal, the cached list is added only once.
      if (sourceLen != descLen)
        teststr2 = getDateTimeFormats(descLen);

      if (teststr != null)
        formats.AddRange(teststr);

      if (teststr2 != null)
        formats.AddRange(teststr2);

      // If both precisions are out of range, the array is empty, and CharToDateTimeOffset then
      // falls back to the base formats.
      return formats.ToArray();
    }  // static string[] getDateTimeFormats(sourceLen,descLen)

    static int findSourceStringDecimalLength(string source)
    {
      int decimal_index = source.IndexOf('.');
      if (decimal_index < 0)
        return 0;

      // Counts the characters between the dot and the next space: "10:20:30.1234 +02" gives 4.
      // With no space after the dot, IndexOf returns -1, the difference is negative, and 0 is
      // returned.
      var sourceLen = source.IndexOf(' ', decimal_index) - decimal_index - 1;
      if (sourceLen <= 0)
        return 0;

      return sourceLen;
    } //static int findSourceStringDecimalLength(source)

    private static object CharToDateTimeOffset(object source, TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata, IWarningListener warningListener)
    {
      string source_s = (string)source;
      // The formats for the digits actually present and for the target's declared precision are
      // tried together, so either one can match.
      string[] formats = getDateTimeFormats(findSourceStringDecimalLength(source_s), (int)targetMetadata.Precision);
      if (formats == null || formats.Length == 0)
      {
        formats = baseFormats;
      }

      try
      {
        return DateTimeOffset.ParseExact(source_s, formats, null, System.Globalization.DateTimeStyles.None);
      }
      catch (Exception error)
      {
        // Any parse failure is rethrown as a plain Exception whose message holds the original
        // error, the input, the target precision and the source type.
        throw new System.Exception(error + System.Environment.NewLine + "Input:" + source_s + " doesn't comply to format with precision:" + targetMetadata.Precision + "." + sourceMetadata.Type);
      }
    } //CharToDateTimeOffset
    private static object IntervalToTime(object source, TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata, IWarningListener warningListener)
    {
      var interval = (DSITimeSpan)source;
      var dt = new DateTime(1, 1, 1, (int)interval.Hour, (int)interval.Minute, (int)interval.Second);
      // Multiplying Fraction by 10 ticks makes one Fraction unit a microsecond: 500 gives 5000
      // ticks, or 0.5 ms. Hours outside 0 to 23 make the DateTime constructor throw.
      var addTicks = interval.Fraction*10L;
      return dt.AddTicks(addTicks);
    }
    private static object VTypeToNative(object source, TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata, IWarningListener warningListener)
    {
      return ((VType)source).NativeValue;
    }

    private static object VTypeToString(object source, TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata, IWarningListener warningListener)
    {
      return ((VType)source).StringValue;
    }

    private static object VTypeToOther(object source, TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata, IWarningListener warningListener)
    {
      return DataConverter.GetStandardConversion(sourceMetadata, targetMetadata)(
        ((VType)source).NativeValue, sourceMetadata, targetMetadata, warningListener);
    }

    private static object OtherToVType(object source, TypeMetadata sourceMetadata,
      TypeMetadata targetMetadata, IWarningListener warningListener)
    {
      var converted = DataConverter.GetStandardConversion(sourceMetadata, targetMetadata)(
        source, sourceMetadata, targetMetadata, warningListener);
      switch (targetMetadata.UserDataType)
      {
        // Only 2002 yields a MelnoliaNumeric; any other user type returns null after the standard
        // conversion has already run.
        case 2002:
          return new MelnoliaNumeric(converted, VType.DataDestination.Melnolia);
        default:
          return null;
      }
    }

    private VDataConverter()
    {
    }
  }
}
