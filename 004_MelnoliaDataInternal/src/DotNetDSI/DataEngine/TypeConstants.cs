/*
 * Gives every client SqlType member a second name in the SQL_* style, one constant each and
 * thirty-seven in all. Being const, each value is copied into the calling code at compile time, so
 * a changed SqlType value reaches another assembly only when that assembly is rebuilt.
 */
using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// The client SQL type codes under their SQL_* names, as <see cref="TypeMetadata"/> uses them
    /// for its client-to-TDW type maps.
    /// </summary>
    [ComVisible(false)]
    public static class TypeConstants
    {
        /// <summary>
        /// Constants are sorted by name, not by value, so the order carries no meaning and a new
        /// one goes in its alphabetical place.
        /// </summary>
        public const SqlType SQL_BIGINT = SqlType.BigInt;
        public const SqlType SQL_BINARY = SqlType.Binary;
        public const SqlType SQL_BIT = SqlType.Bit;
        public const SqlType SQL_CHAR = SqlType.Char;
        public const SqlType SQL_DATETIMEOFFSET = SqlType.DateTimeOffset;
        public const SqlType SQL_DECIMAL = SqlType.Decimal;
        public const SqlType SQL_DOUBLE = SqlType.Double;
        public const SqlType SQL_FLOAT = SqlType.Float;
        public const SqlType SQL_GUID = SqlType.Guid;
        public const SqlType SQL_INTEGER = SqlType.Integer;
        /// <summary>
        /// The thirteen SQL_INTERVAL_* constants pair one to one with the thirteen interval kinds
        /// of DataTypeID, and no constant here names a bare interval type.
        /// </summary>
        public const SqlType SQL_INTERVAL_DAY = SqlType.Interval_Day;
        public const SqlType SQL_INTERVAL_DAY_TO_HOUR = SqlType.Interval_Day_To_Hour;
        public const SqlType SQL_INTERVAL_DAY_TO_MINUTE = SqlType.Interval_Day_To_Minute;
        public const SqlType SQL_INTERVAL_DAY_TO_SECOND = SqlType.Interval_Day_To_Second;
        public const SqlType SQL_INTERVAL_HOUR = SqlType.Interval_Hour;
        public const SqlType SQL_INTERVAL_HOUR_TO_MINUTE = SqlType.Interval_Hour_To_Minute;
        public const SqlType SQL_INTERVAL_HOUR_TO_SECOND = SqlType.Interval_Hour_To_Second;
        public const SqlType SQL_INTERVAL_MINUTE = SqlType.Interval_Minute;
        public const SqlType SQL_INTERVAL_MINUTE_TO_SECOND = SqlType.Interval_Minute_To_Second;
        public const SqlType SQL_INTERVAL_MONTH = SqlType.Interval_Month;
        public const SqlType SQL_INTERVAL_SECOND = SqlType.Interval_Second;
        public const SqlType SQL_INTERVAL_YEAR = SqlType.Interval_Year;
        public const SqlType SQL_INTERVAL_YEAR_TO_MONTH = SqlType.Interval_Year_To_Month;
        public const SqlType SQL_LONGVARBINARY = SqlType.LongVarBinary;
        public const SqlType SQL_LONGVARCHAR = SqlType.LongVarChar;
        public const SqlType SQL_NUMERIC = SqlType.Numeric;
        public const SqlType SQL_REAL = SqlType.Real;
        public const SqlType SQL_SMALLINT = SqlType.SmallInt;
        /// <summary>
        /// Each integer width has a single code here with no sign, while DataTypeID keeps a signed
        /// and an unsigned slot for each of the four widths.
        /// </summary>
        public const SqlType SQL_TINYINT = SqlType.TinyInt;
        /// <summary>
        /// Dates and times appear only in the TYPE_ forms, and no plain SQL_DATE, SQL_TIME or
        /// SQL_TIMESTAMP exists here.
        /// </summary>
        public const SqlType SQL_TYPE_DATE = SqlType.Type_Date;
        public const SqlType SQL_TYPE_TIME = SqlType.Type_Time;
        public const SqlType SQL_TYPE_TIMESTAMP = SqlType.Type_Timestamp;
        public const SqlType SQL_VARBINARY = SqlType.VarBinary;
        public const SqlType SQL_VARCHAR = SqlType.VarChar;
        public const SqlType SQL_WCHAR = SqlType.WChar;
        public const SqlType SQL_WLONGVARCHAR = SqlType.WLongVarChar;
        public const SqlType SQL_WVARCHAR = SqlType.WVarChar;
    }
}
