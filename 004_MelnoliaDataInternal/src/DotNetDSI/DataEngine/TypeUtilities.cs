using System;
using Melnolia.Data.Internal.DotNetDSI.Properties;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
  /// <summary>
  /// Utility methods related to the types used in the DSI
  /// </summary>
  /// <exclude />
  [System.Runtime.InteropServices.ComVisible(false)]
  public class TypeUtilities
  {
    #region Properties

    /// <summary>
    /// Nothing in this class assigns Instance; whoever sets it decides which subclass and its
    /// custom-type overrides are used, and it stays null until then.
    /// </summary>
    public static TypeUtilities Instance
    {
      /// <summary>
      /// returns the instance of the TypeUtilities
      /// </summary>
      get;
      /// <summary>
      /// Sets the instance of the TypeUtilities
      /// </summary>
      set;
    }

    #endregion

    #region Methods

    /// <summary>
    /// returns true if the type is one of the approximate numeric sql data types
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public static bool IsApproximateNumericType(SqlType sqlType)
    {
      return (SqlType.Real == sqlType) || (SqlType.Float == sqlType) || (SqlType.Double == sqlType);
    }

    /// <summary>
    /// returns true if the type is one of the binary sql data types
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public static bool IsBinaryType(SqlType sqlType)
    {
      return (SqlType.Binary == sqlType) || (SqlType.VarBinary == sqlType) || (SqlType.LongVarBinary == sqlType);
    }

    /// <summary>
    /// returns true if the type is one of the character or binary sql data types
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public static bool IsCharacterOrBinaryType(SqlType sqlType)
    {
      return IsBinaryType(sqlType) || IsCharacterType(sqlType) || IsWideCharacterType(sqlType);
    }

    /// <summary>
    /// returns true if the type is one of the character sql data types
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public static bool IsCharacterType(SqlType sqlType)
    {
      return (SqlType.Char == sqlType) || (SqlType.VarChar == sqlType) || (SqlType.LongVarChar == sqlType);
    }

    /// <summary>
    /// returns true if the type is one of the date/time sql data types
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public static bool IsDateTimeType(SqlType sqlType)
    {
      return (SqlType.Type_Date == sqlType) || (SqlType.Type_Time == sqlType) || (SqlType.Type_Timestamp == sqlType);
    }

    /// <summary>
    /// returns true if the type is one of the exact numeric sql data types
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public static bool IsExactNumericType(SqlType sqlType)
    {
      return (SqlType.Numeric == sqlType) || (SqlType.Decimal == sqlType);
    }

    /// <summary>
    /// returns true if the type is one of the integer sql data types
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public static bool IsIntegerType(SqlType sqlType)
    {
      return (SqlType.TinyInt == sqlType) || (SqlType.SmallInt == sqlType) || (SqlType.Integer == sqlType) || (SqlType.BigInt == sqlType);
    }

    /// <summary>
    /// returns true if the type is one of the interval data types
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public static bool IsIntervalType(SqlType sqlType)
    {
      switch(sqlType)
      {
        case SqlType.Interval_Year:
        case SqlType.Interval_Month:
        case SqlType.Interval_Day:
        case SqlType.Interval_Hour:
        case SqlType.Interval_Minute:
        case SqlType.Interval_Second:
        case SqlType.Interval_Year_To_Month:
        case SqlType.Interval_Day_To_Hour:
        case SqlType.Interval_Day_To_Minute:
        case SqlType.Interval_Day_To_Second:
        case SqlType.Interval_Hour_To_Minute:
        case SqlType.Interval_Hour_To_Second:
        case SqlType.Interval_Minute_To_Second:
          return true;
        default:
          return false;
      }
    }

    /// <summary>
    /// returns true if the type is one of the LOB sql data types
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public static bool IsLOBType(SqlType sqlType)
    {
      return (SqlType.LongVarChar == sqlType) || (SqlType.WLongVarChar == sqlType) || (SqlType.LongVarBinary == sqlType);
    }

    /// <summary>
    /// returns true if the type is one of the wide character sql data types
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public static bool IsWideCharacterType(SqlType sqlType)
    {
      return (SqlType.WChar == sqlType) || (SqlType.WVarChar == sqlType) || (SqlType.WLongVarChar == sqlType);
    }

    /// <summary>
    /// returns the verbose data type (in SQLTypes form) for the specified concise type (SQLTypes)
    /// </summary>
    /// <param name="conciseType"></param>
    /// <returns></returns>
    public static SqlType GetVerboseTypeFromConciseType(SqlType conciseType)
    {
      // Collapses each concise date/time or interval type onto its verbose family, so Type_Date,
      // Type_Time and Type_Timestamp all give DateTime; every other type, custom ones included, is
      // returned unchanged.
      switch(conciseType)
      {
        case SqlType.Type_Date:
        case SqlType.Type_Time:
        case SqlType.Type_Timestamp:
          return SqlType.DateTime;

        case SqlType.Interval_Year:
        case SqlType.Interval_Month:
        case SqlType.Interval_Day:
        case SqlType.Interval_Hour:
        case SqlType.Interval_Minute:
        case SqlType.Interval_Second:
        case SqlType.Interval_Year_To_Month:
        case SqlType.Interval_Day_To_Hour:
        case SqlType.Interval_Day_To_Minute:
        case SqlType.Interval_Day_To_Second:
        case SqlType.Interval_Hour_To_Minute:
        case SqlType.Interval_Hour_To_Second:
        case SqlType.Interval_Minute_To_Second:
          return SqlType.Interval;

        default:
          return conciseType;
      }
    }

    /// <summary>
    /// returns the interval code (for use in DataPhysicalWriteValue, SQLGetData, and SQLSetParam) for the specified 
    /// datetime concise type (SQLTypes)
    /// </summary>
    /// <param name="conciseType"></param>
    /// <returns></returns>
    public static short GetIntervalCodeFromConciseType(SqlType conciseType)
    {
      // Codes restart within each family, so Type_Date and Interval_Year both give 1; read a code
      // together with its type. Non-date, non-interval types give 0 rather than throwing.
      switch(conciseType)
      {
        case SqlType.Type_Date:
          return 1; 
        case SqlType.Type_Time:
          return 2; 
        case SqlType.Type_Timestamp:
          return 3; 
        // Interval_Day shares code 3 with Type_Timestamp.
        case SqlType.Interval_Day:
          return 3;
        case SqlType.Interval_Day_To_Hour:
          return 8;
        case SqlType.Interval_Day_To_Minute:
          return 9;
        case SqlType.Interval_Day_To_Second:
          return 10;
        case SqlType.Interval_Hour:
          return 4;
        case SqlType.Interval_Hour_To_Minute:
          return 11;
        case SqlType.Interval_Hour_To_Second:
          return 12;
        case SqlType.Interval_Minute:
          return 5;
        case SqlType.Interval_Minute_To_Second:
          return 13;
        case SqlType.Interval_Month:
          return 2;
        case SqlType.Interval_Second:
          return 6;
        case SqlType.Interval_Year:
          return 1;
        case SqlType.Interval_Year_To_Month:
          return 7;
        default:
          return 0; 
      }
    }

    /// <summary>
    /// Gets the name of the type for the corresponding SqlType (in SQLTypes form)
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static string GetTypeName(SqlType type)
    {
      // Unlike the Is*Type helpers, this throws for any type without a name here, custom types
      // included.
      switch(type)
      {
        case SqlType.BigInt:
          return TypeMetadata.TN_BIGINT;
        case SqlType.Binary:
          return TypeMetadata.TN_BINARY;
        case SqlType.Bit:
          return TypeMetadata.TN_BIT;
        case SqlType.Char:
          return TypeMetadata.TN_CHAR;
        case SqlType.Decimal:
          return TypeMetadata.TN_DECIMAL;
        case SqlType.Double:
          return TypeMetadata.TN_DOUBLE;
        case SqlType.Float:
          return TypeMetadata.TN_FLOAT;
        case SqlType.Guid:
          return TypeMetadata.TN_GUID;
        case SqlType.Integer:
          return TypeMetadata.TN_INTEGER;
        case SqlType.Interval_Year:
          return TypeMetadata.TN_INTERVAL_YEAR;
        case SqlType.Interval_Month:
          return TypeMetadata.TN_INTERVAL_MONTH;
        case SqlType.Interval_Day:
          return TypeMetadata.TN_INTERVAL_DAY;
        case SqlType.Interval_Hour:
          return TypeMetadata.TN_INTERVAL_HOUR;
        case SqlType.Interval_Minute:
          return TypeMetadata.TN_INTERVAL_MINUTE;
        case SqlType.Interval_Second:
          return TypeMetadata.TN_INTERVAL_SECOND;
        case SqlType.Interval_Year_To_Month:
          return TypeMetadata.TN_INTERVAL_YEAR_TO_MONTH;
        case SqlType.Interval_Day_To_Hour:
          return TypeMetadata.TN_INTERVAL_DAY_TO_HOUR;
        case SqlType.Interval_Day_To_Minute:
          return TypeMetadata.TN_INTERVAL_DAY_TO_MINUTE;
        case SqlType.Interval_Day_To_Second:
          return TypeMetadata.TN_INTERVAL_DAY_TO_SECOND;
        case SqlType.Interval_Hour_To_Minute:
          return TypeMetadata.TN_INTERVAL_HOUR_TO_MINUTE;
        case SqlType.Interval_Hour_To_Second:
          return TypeMetadata.TN_INTERVAL_HOUR_TO_SECOND;
        case SqlType.Interval_Minute_To_Second:
          return TypeMetadata.TN_INTERVAL_MINUTE_TO_SECOND;
        case SqlType.LongVarBinary:
          return TypeMetadata.TN_LONGVARBINARY;
        case SqlType.LongVarChar:
          return TypeMetadata.TN_LONGVARCHAR; 
        case SqlType.Numeric:
          return TypeMetadata.TN_NUMERIC;
        case SqlType.Real:
          return TypeMetadata.TN_REAL;
        case SqlType.SmallInt:
          return TypeMetadata.TN_SMALLINT;
        case SqlType.TinyInt:
          return TypeMetadata.TN_TINYINT;
        case SqlType.Type_Date:
          return TypeMetadata.TN_TYPE_DATE;
        case SqlType.Type_Time:
          return TypeMetadata.TN_TYPE_TIME;
        case SqlType.Type_Timestamp:
          return TypeMetadata.TN_TYPE_TIMESTAMP;
        case SqlType.DateTimeOffset:
          return TypeMetadata.TN_DATETIMEOFFSET;
        case SqlType.VarBinary:
          return TypeMetadata.TN_VARBINARY;
        case SqlType.VarChar:
          return TypeMetadata.TN_VARCHAR;
        case SqlType.WChar:
          return TypeMetadata.TN_WCHAR;
        case SqlType.WLongVarChar:
          return TypeMetadata.TN_WLONGVARCHAR;
        case SqlType.WVarChar:
          return TypeMetadata.TN_WVARCHAR;
        default:
          throw ExceptionBuilder.CreateException(Resources.INVALID_SQL_TYPE, type.ToString());
      }
    }


    /// <summary>
    /// Given an arbitrary type, return a SQL type that binds to that data type.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetSqlType(Type type)
    {
      bool b;
      return GetSqlType(type, out b);
    }

    /// <summary>
    /// Given an arbitrary type, return a SQL type that binds to that data type. It also indicates
    /// if that type is a signed type.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="isSigned"></param>
    /// <returns></returns>
    public int GetSqlType(Type type, out bool isSigned)
    {
      // Starts as signed; only the unsigned cases set it to false before returning.
      isSigned = true;
      // Matching is done on the full type name string, so only these exact types match; a subclass
      // or a nullable wrapper such as System.Int32? falls through to the checks below.
      switch(type.ToString())
      {
        case "System.Char":
          return (int)SqlType.WChar;
        case "System.String":
          return (int)SqlType.WVarChar;
        case "System.UInt16":
          isSigned = false;
          return (int)SqlType.SmallInt;
        case "System.Int16":
          return (int)SqlType.SmallInt;
        case "System.UInt32":
          isSigned = false;
          return (int)SqlType.Integer;
        case "System.Int32":
          return (int)SqlType.Integer;
        case "System.UInt64":
          isSigned = false;
          return (int)SqlType.BigInt;
        case "System.Int64":
          return (int)SqlType.BigInt;
        case "System.Byte[]":
          return (int)SqlType.VarBinary;
        case "System.Boolean":
          return (int)SqlType.Bit;
        case "System.Decimal":
          return (int)SqlType.Decimal;
        case "System.Double":
          return (int)SqlType.Double;
        case "System.Single":
          return (int)SqlType.Real;
        case "System.DateTime":
          return (int)SqlType.Type_Timestamp;
        case "System.SByte":
          return (int)SqlType.TinyInt;
        case "System.Byte":
          isSigned = false;
          return (int)SqlType.TinyInt;
        case "System.Guid":
          return (int)SqlType.Guid;
        case "System.DateTimeOffset":
          return (int)SqlType.DateTimeOffset;
        // TimeSpan and DSITimeSpan both bind to Interval_Day_To_Second; only DSIMonthSpan binds to
        // the year-month interval.
        case "System.TimeSpan":
            return (int)SqlType.Interval_Day_To_Second;
        default:
          if(type == typeof(DSIMonthSpan))
          {
            return (int)SqlType.Interval_Year_To_Month;
          }
          break;
      }
      if(type == typeof(DSITimeSpan))
      {
        return (int)SqlType.Interval_Day_To_Second;
      }
      // The custom hook overwrites isSigned; a result of 0 means no binding exists, so 0 must
      // never be used as a real custom type code.
      int customType = GetCustomSqlType(type, out isSigned);
      if(customType == 0)
      {
        throw ExceptionBuilder.CreateException(String.Format(Resources.UNSUPPORTED_OBJECT_TYPE, type.Name));
      }
      return customType;
    }

    /// <summary>
    /// Returns the column size for the specified type metadata information
    /// </summary>
    /// <param name="typeMeta"></param>
    /// <returns></returns>
    public int GetColumnSize(TypeMetadata typeMeta)
    {
      // Gives display width in characters, not storage bytes; string and binary types report their
      // declared length unchanged.
      switch(typeMeta.Type)
      {
        case SqlType.WLongVarChar:
        case SqlType.WVarChar:
        case SqlType.WChar:
        case SqlType.LongVarBinary:
        case SqlType.VarBinary:
        case SqlType.Binary:
        case SqlType.LongVarChar:
        case SqlType.Char:
        case SqlType.VarChar:
          return typeMeta.LengthOrIntervalPrecision;

        case SqlType.Type_Time:
          // Example: a time with precision 3 is 9 + 3 = 12, which is the 8 characters of hh:mm:ss
          // plus one for the separator plus three fraction digits.
          if(typeMeta.Precision == 0)
          {
            return 8;
          }
          else
          {
            return 9 + typeMeta.Precision;
          }
        case SqlType.Type_Date:
          return 10;
        case SqlType.Type_Timestamp:
          // Example: a timestamp with precision 6 is 20 + 6 = 26, the 19 characters of the date
          // and time plus one separator plus six fraction digits.
          if(typeMeta.Precision == 0)
          {
            return 19;
          }
          else
          {
            return 20 + typeMeta.Precision;
          }

        case SqlType.Numeric:
        case SqlType.Decimal:
          return typeMeta.Precision;
          
        case SqlType.Real:
          return 7;
        case SqlType.Float:
        case SqlType.Double:
          return 15;

        case SqlType.Guid:
          return 36;

        case SqlType.Bit:
          return 1;
        case SqlType.BigInt:
          // Unsigned 64-bit values can need one more digit than signed ones, so unsigned gives 20
          // and signed gives 19.
          if(typeMeta.IsSigned)
          {
            return 19;
          }
          else
          {
            return 20;
          }
        // Integer, SmallInt and TinyInt ignore IsSigned and always return the same width.
        case SqlType.Integer:
          return 10;
        case SqlType.SmallInt:
          return 5;
        case SqlType.TinyInt:
          return 3;

        // For single-field intervals LengthOrIntervalPrecision is the leading field precision; an
        // example is Interval_Day with precision 2 giving 2.
        case SqlType.Interval_Year:
        case SqlType.Interval_Month:
        case SqlType.Interval_Day:
        case SqlType.Interval_Hour:
        case SqlType.Interval_Minute:
          return typeMeta.LengthOrIntervalPrecision;
        case SqlType.Interval_Second:
          if (typeMeta.Precision == 0)
          {
            return typeMeta.LengthOrIntervalPrecision;
          }
          else
          {
            // Example: leading precision 2 and fraction precision 3 give 2 + 3 + 1 = 6, with one
            // extra for the separator before the fraction.
            return typeMeta.LengthOrIntervalPrecision + typeMeta.Precision + 1;
          }
        case SqlType.Interval_Year_To_Month:
        case SqlType.Interval_Day_To_Hour:
        case SqlType.Interval_Hour_To_Minute:
          // Each further two-digit field adds 3 characters, a separator plus two digits; an
          // example is Interval_Year_To_Month with leading precision 2 giving 5.
          return typeMeta.LengthOrIntervalPrecision + 3;
        case SqlType.Interval_Day_To_Minute:
          return typeMeta.LengthOrIntervalPrecision + 6;
        case SqlType.Interval_Day_To_Second:
          if (typeMeta.Precision == 0)
          {
            return typeMeta.LengthOrIntervalPrecision + 9;
          }
          else
          {
            // Example: leading precision 2 and fraction precision 3 give 2 + 3 + 10 = 15, where 9
            // covers the hour, minute and second fields and 1 is the fraction separator.
            return typeMeta.LengthOrIntervalPrecision + typeMeta.Precision + 10;
          }
        case SqlType.Interval_Hour_To_Second:
          if (typeMeta.Precision == 0)
          {
            return typeMeta.LengthOrIntervalPrecision + 6;
          }
          else
          {
            return typeMeta.LengthOrIntervalPrecision + typeMeta.Precision + 7;
          }
        case SqlType.Interval_Minute_To_Second:
          if (typeMeta.Precision == 0)
          {
            return typeMeta.LengthOrIntervalPrecision + 3;
          }
          else
          {
            return typeMeta.LengthOrIntervalPrecision + typeMeta.Precision + 4;
          }
        default:
          throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, typeMeta.Type));
      }
    }

    /// <summary>
    /// Returns the number of bytes required to represent the specified type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetSizeInBytes(int type)
    {
      // Gives buffer sizes, not display widths. Character and binary types are not listed here and
      // are passed to GetCustomSizeInBytes, which throws unless a subclass sizes them.
      switch(type)
      {
        case (int)SqlType.BigInt:
          return 8;
        case (int)SqlType.Bit:
          return 1;
        case (int)SqlType.Type_Date:
          return 6;
        case (int)SqlType.DateTime:
        case (int)SqlType.Type_Timestamp:
          return 16;
        case (int)SqlType.DateTimeOffset:
          return 20;
        case (int)SqlType.Decimal:
          return 40;
        case (int)SqlType.Double:
        case (int)SqlType.Float:
          return 8;
        case (int)SqlType.Integer:
          return 4;
        case (int)SqlType.Numeric:
          return 40;
        case (int)SqlType.Real:
          return 4;
        case (int)SqlType.SmallInt:
          return 2;
        case (int)SqlType.Type_Time:
          return 6;
        case (int)SqlType.TinyInt:
          return 1;
        case (int)SqlType.Interval_Year_To_Month:
        case (int)SqlType.Interval_Day_To_Hour:
        case (int)SqlType.Interval_Day_To_Minute:
        case (int)SqlType.Interval_Day_To_Second:
        case (int)SqlType.Interval_Hour_To_Minute:
        case (int)SqlType.Interval_Hour_To_Second:
        case (int)SqlType.Interval_Minute_To_Second:
        case (int)SqlType.Interval_Day:
        case (int) SqlType.Interval_Hour:
        case (int) SqlType.Interval_Minute:
        case (int) SqlType.Interval_Month:
        case (int) SqlType.Interval_Second:
        case (int) SqlType.Interval_Year:
          // Every interval type shares one fixed 34-byte size, whatever fields it has.
          return 34;
        case (int)SqlType.Guid:
          return 16;

        default:
          return GetCustomSizeInBytes(type);
      }
    }

    /// <summary>
    /// Retrieves the number of bytes required to represent the specified custom type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    protected virtual int GetCustomSizeInBytes(int type)
    {
      throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, type));
    }

    /// <summary>
    /// Protected method that returns a SqlType when the type object passed in cannot be
    /// represented by any of the other SqlTypes.
    /// </summary>
    /// <param name="type"></param>
    /// <param name="isSigned"></param>
    /// <returns></returns>
    protected virtual int GetCustomSqlType(Type type, out bool isSigned)
    {
      isSigned = false;
      return 0;
    }

    /// <summary>
    /// Given a SqlType, return the Framework type that binds to the type. 
    /// </summary>
    /// <param name="type"></param>
    /// <param name="isSigned"></param>
    /// <returns></returns>
    public Type GetFrameworkType(int type, bool isSigned)
    {
      // Generic Interval and all character types map to string, while every concise interval type
      // maps to TimeSpan, year-month intervals included.
      switch(type)
      {
        case (int)SqlType.WChar:
        case (int)SqlType.WLongVarChar:
        case (int)SqlType.WVarChar:
        case (int)SqlType.Char:
        case (int)SqlType.Interval:
        case (int)SqlType.LongVarChar:
        case (int)SqlType.VarChar:
          return typeof(string);
        case (int)SqlType.BigInt:
          if (isSigned)
          {
            return typeof(long);
          }
          else
          {
            return typeof(ulong);
          }
        case (int)SqlType.Binary:
        case (int)SqlType.LongVarBinary:
        case (int)SqlType.VarBinary:
          return typeof(byte[]);
        case (int)SqlType.Bit:
          return typeof(bool);
        case (int)SqlType.Decimal:
        case (int)SqlType.Numeric:
          return typeof(decimal);
        case (int)SqlType.Double:
        case (int)SqlType.Float:
          return typeof(double);
        case (int)SqlType.Integer:
          if (isSigned)
          {
            return typeof(int);
          }
          else
          {
            return typeof(uint);
          }
        case (int)SqlType.Real:
          return typeof(float);
        case (int)SqlType.SmallInt:
          if (isSigned)
          {
            return typeof(short);
          }
          else
          {
            return typeof(ushort);
          }
        case (int)SqlType.Type_Date:
        case (int)SqlType.Type_Time:
        case (int)SqlType.Type_Timestamp:
          return typeof(DateTime);
        case (int)SqlType.DateTimeOffset:
          return typeof(DateTimeOffset);
        case (int)SqlType.TinyInt:
          if (isSigned)
          {
            return typeof(sbyte);
          }
          else
          {
            return typeof(byte);
          }
        case (int)SqlType.Interval_Year_To_Month:
        case (int)SqlType.Interval_Day_To_Hour:
        case (int)SqlType.Interval_Day_To_Minute:
        case (int)SqlType.Interval_Day_To_Second:
        case (int)SqlType.Interval_Hour_To_Minute:
        case (int)SqlType.Interval_Hour_To_Second:
        case (int)SqlType.Interval_Minute_To_Second:
        case (int)SqlType.Interval_Day:
        case (int)SqlType.Interval_Hour:
        case (int)SqlType.Interval_Minute:
        case (int)SqlType.Interval_Month:
        case (int)SqlType.Interval_Second:
        case (int)SqlType.Interval_Year:
          return typeof(TimeSpan);
        case (int)SqlType.Guid:
          return typeof(Guid);

        default:
          // isSigned is only a parameter here, so the hook's out value is dropped and never
          // reaches the caller.
          Type outType = GetCustomFrameworkType(type, out isSigned);
          if(outType == null)
          {
            throw ExceptionBuilder.CreateException(String.Format(Resources.INVALID_SQL_TYPE, type));
          }
          return outType;
      }
    }

    /// <summary>
    /// Returns the .NET type that represents the specified SqlType
    /// </summary>
    /// <param name="type"></param>
    /// <param name="isSigned"></param>
    /// <returns></returns>
    protected virtual Type GetCustomFrameworkType(int type, out bool isSigned)
    {
      isSigned = false;
      return null;
    }

    /// <summary>
    /// Indicates if the specified Sqltype is the best match for a framework type
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public bool IsBestMatch(int sqlType)
    {
      // These types still bind, but return false so that another type wins when a framework type
      // is matched back to a SqlType.
      switch(sqlType)
      {
        case (int)SqlType.WLongVarChar:
        case (int)SqlType.WVarChar:
        case (int)SqlType.WChar:
        case (int)SqlType.LongVarBinary:
        case (int)SqlType.VarBinary:
        case (int)SqlType.LongVarChar:
        case (int)SqlType.Char:
        case (int)SqlType.Float:
        case (int)SqlType.Type_Date:
        case (int)SqlType.Type_Time:
          return false;
        default:
          // The cast to short means the value is checked against SqlType's defined values. A value
          // not defined in SqlType asks the custom hook, which answers true by default.
          return (Enum.IsDefined(typeof(SqlType), (short)sqlType) || IsCustomTypeBestMatch(sqlType));
      }
    }

    /// <summary>
    /// Indicates if a custom sql type is the best match a framework type
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    protected virtual bool IsCustomTypeBestMatch(int sqlType)
    {
      return true;
    }

    /// <summary>
    /// Indicates if the specified sqltype is a custom sql type
    /// </summary>
    /// <param name="sqlType"></param>
    /// <returns></returns>
    public virtual bool IsCustomType(int sqlType)
    {
      return false;
    }
    #endregion
  }
}
