using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI.DataEngine
{
    /// <summary>
    /// The DotNet DSI SqlTypes represent the generic SQL types available for defining a column and its value.
    /// </summary>
    /// <remarks>
    /// The naming convention is "SQL_" + <c>SqlType</c> in lower case. One exception: If the constant begins with a number
    /// in lower-case, an underscore needs to be prepended; hence the <c>_</c> prefix is added to such enum values.
    /// </remarks>
    [ComVisible(false)]
    public enum SqlType : short
    {
        /// <summary>
        /// The values follow ODBC SQL type codes and are sent as numbers, so they must not change.
        /// </summary>
        Bit                             =   -7,
        TinyInt                         =   -6,
        SmallInt                        =    5,
        Integer                         =    4,
        BigInt                          =   -5,
        Float                           =    6,
        Real                            =    7,
        Double                          =    8,
        Numeric                         =    2,
        Decimal                         =    3,
        Char                            =    1,
        VarChar                         =   12,
        LongVarChar                     =   -1,
        WChar                           =   -8,
        WVarChar                        =   -9,
        WLongVarChar                    =  -10,
        DateTime                        =    9,
        /// <summary>
        /// The Type_ forms are the ODBC 3 date and time codes; DateTime with value 9 is the older
        /// combined code.
        /// </summary>
        Type_Date                       =   91,
        Type_Time                       =   92,
        Type_Timestamp                  =   93,
        Binary                          =   -2,
        VarBinary                       =   -3,
        LongVarBinary                   =   -4,
        Guid                            =  -11,
        /// <summary>
        /// Interval codes 101 to 113 run in the order of the interval fields, Year first and
        /// Minute_To_Second last.
        /// </summary>
        Interval                        =   10,
        Interval_Year                   =  101,
        Interval_Month                  =  102,
        Interval_Day                    =  103,
        Interval_Hour                   =  104,
        Interval_Minute                 =  105,
        Interval_Second                 =  106,
        Interval_Year_To_Month          =  107,
        Interval_Day_To_Hour            =  108,
        Interval_Day_To_Minute          =  109,
        Interval_Day_To_Second          =  110,
        Interval_Hour_To_Minute         =  111,
        Interval_Hour_To_Second         =  112,
        Interval_Minute_To_Second       =  113,
        /// <summary>
        /// 36 is a driver-specific code outside the standard ranges.
        /// </summary>
        DateTimeOffset                  =   36,
    };
}
