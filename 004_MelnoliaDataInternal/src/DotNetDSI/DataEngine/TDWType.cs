using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// In DSI, SQLTypes are represented with a TDWType object.
    /// This encapsulates all the memory and precision values describing each type,
    /// so that DSI doesn't need to deal with those attributes directly.
    /// Each supported type in DSILib has one TDWType object.
    /// </summary>
    [ComVisible(false)]
    public enum TDWType : short
    {
        /// <summary>
        /// Min and Max set the range 0 to 42 used to size or loop over per-type tables, so any new
        /// type must raise Max.
        /// </summary>
        Min                     = 0,
        /// <summary>
        /// Bit is also 0, the same as Min.
        /// </summary>
        Bit                     = 0,
        STinyInt                = 1,
        /// <summary>
        /// Signed and unsigned forms get values of their own, while SqlType has only one code for
        /// each integer size.
        /// </summary>
        UTinyInt                = 2,
        SSmallInt               = 3,
        USmallInt               = 4,
        SInteger                = 5,
        UInteger                = 6,
        SBigInt                 = 7,
        UBigInt                 = 8,
        Float                   = 9,
        Real                    = 10,
        Double                  = 11,
        Numeric                 = 12,
        Decimal                 = 13,
        Char                    = 14,
        VarChar                 = 15,
        LongVarChar             = 16,
        WChar                   = 17,
        WVarChar                = 18,
        WLongVarChar            = 19,
        DateTime                = 20,
        Type_Date               = 21,
        Type_Time               = 22,
        Type_Timestamp          = 23,
        Binary                  = 24,
        VarBinary               = 25,
        LongVarBinary           = 26,
        Guid                    = 27,
        Interval                = 28,
        Interval_Year           = 29,
        Interval_Month          = 30,
        Interval_Day            = 31,
        Interval_Hour           = 32,
        Interval_Minute         = 33,
        Interval_Second         = 34,
        Interval_Year_To_Month  = 35,
        Interval_Day_To_Hour    = 36,
        Interval_Day_To_Minute  = 37,
        Interval_Day_To_Second  = 38,
        Interval_Hour_To_Minute = 39,
        Interval_Hour_To_Second = 40,
        Interval_Minute_To_Second =41,
        DateTimeOffset          = 42,
        /// <summary>
        /// Max has the same value as DateTimeOffset, the last real type.
        /// </summary>
        Max                     = 42
    };
}
