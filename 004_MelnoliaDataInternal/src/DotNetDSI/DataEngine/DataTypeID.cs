/*
 * Gives each slot of the conversion table a name and a 16-bit value copied from TDWType, so the
 * enum holds no numbers of its own and a changed TDWType value moves the matching slot with it.
 * The forty-three members cover the TDW types, with signed and unsigned integers kept apart.
 * Several names do not match the TDWType member they copy, so a slot is found by its value and not
 * by its name.
 */
using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// Indexes the conversion table of <see cref="DataConverter"/>. Each value equals the
    /// <see cref="TDWType"/> value of the same type, since the table is looked up with
    /// <c>(int)TypeMetadata.TDW</c>. TDWType.DateTime has no column of its own and stands as
    /// NullColumn; TDWType.Interval stands as VariantColumn.
    /// </summary>
    [ComVisible(false)]
    public enum DataTypeID : short
    {
        /// <summary>
        /// The order of this list has no effect on the table, which is indexed by value alone, so
        /// members may be moved without shifting any slot.
        /// </summary>
        BoolColumn                  = TDWType.Bit,
        Int8Column                  = TDWType.STinyInt,
        UInt8Column                 = TDWType.UTinyInt,
        Int16Column                 = TDWType.SSmallInt,
        UInt16Column                = TDWType.USmallInt,
        Int32Column                 = TDWType.SInteger,
        UInt32Column                = TDWType.UInteger,
        Int64Column                 = TDWType.SBigInt,
        UInt64Column                = TDWType.UBigInt,
        /// <summary>
        /// A Float TDW type indexes this slot under the name CurrencyColumn.
        /// </summary>
        CurrencyColumn              = TDWType.Float,
        SingleColumn                = TDWType.Real,
        DoubleColumn                = TDWType.Double,
        NumericColumn               = TDWType.Numeric,
        DecimalColumn               = TDWType.Decimal,
        CharColumn                  = TDWType.Char,
        VarCharColumn               = TDWType.VarChar,
        LongVarCharColumn           = TDWType.LongVarChar,
        WCharColumn                 = TDWType.WChar,
        WVarCharColumn              = TDWType.WVarChar,
        WLongVarCharColumn          = TDWType.WLongVarChar,
        NullColumn                  = TDWType.DateTime,
        DateColumn                  = TDWType.Type_Date,
        TimeColumn                  = TDWType.Type_Time,
        TimestampColumn             = TDWType.Type_Timestamp,
        BinaryColumn                = TDWType.Binary,
        /// <summary>
        /// This member and the next take the VarBinary and LongVarBinary values, so those two types
        /// index these slots.
        /// </summary>
        WVarBinaryColumn            = TDWType.VarBinary,
        WLongVarBinaryColumn        = TDWType.LongVarBinary,
        UniqueIdentifierColumn      = TDWType.Guid,
        VariantColumn               = TDWType.Interval,
        /// <summary>
        /// Each of the thirteen interval kinds from here to IntervalMinuteSecondColumn has a slot
        /// of its own.
        /// </summary>
        IntervalYearColumn          = TDWType.Interval_Year,
        IntervalMonthColumn         = TDWType.Interval_Month,
        IntervalDayColumn           = TDWType.Interval_Day,
        IntervalHourColumn          = TDWType.Interval_Hour,
        IntervalMinuteColumn        = TDWType.Interval_Minute,
        IntervalSecondColumn        = TDWType.Interval_Second,
        IntervalYearMonthColumn     = TDWType.Interval_Year_To_Month,
        IntervalDayHourColumn       = TDWType.Interval_Day_To_Hour,
        IntervalDayMinuteColumn     = TDWType.Interval_Day_To_Minute,
        IntervalDaySecondColumn     = TDWType.Interval_Day_To_Second,
        IntervalHourMinuteColumn    = TDWType.Interval_Hour_To_Minute,
        IntervalHourSecondColumn    = TDWType.Interval_Hour_To_Second,
        IntervalMinuteSecondColumn  = TDWType.Interval_Minute_To_Second,
        /// <summary>
        /// Since slots are found by value, the largest index the table is looked up with comes from
        /// TDWType, not from the number of members listed here.
        /// </summary>
        TimestampWithTimezoneColumn = TDWType.DateTimeOffset,
    };
}
