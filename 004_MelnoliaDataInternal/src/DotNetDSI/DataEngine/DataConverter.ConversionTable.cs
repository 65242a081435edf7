/*
 * Builds m_Conversions, a jagged table of ConvertDelegate instances whose outer index is the
 * source DataTypeID and whose inner index is the target DataTypeID, so choosing a conversion takes
 * two array lookups. InitializeConversions allocates a 43-slot row for each source kind it handles
 * and assigns only the pairs it supports. Every other cell stays null, and so does every cell of
 * the Null and Variant rows. Bool and integer sources share generic helpers closed over their CLR
 * type, while floating, decimal, string, temporal and interval sources use dedicated methods. Each
 * call replaces the whole table.
 */
using System;
using System.Runtime;
using System.Runtime.InteropServices;

namespace Melnolia.Data.Internal.DotNetDSI.DataEngine 
{
	public partial class DataConverter 
	{
            // Initialize all the conversions
            private void InitializeConversions()
            {
                // The outer array gets 43 slots, and each row below is its own 43-slot array, so
                // every (int)DataTypeID value used as an index in this method must lie between 0
                // and 42. A value of 43 or more would throw IndexOutOfRangeException partway
                // through building the table. Assigning a new outer array first also drops every
                // row from an earlier call, so running this method again rebuilds the table from
                // scratch instead of merging into the old one.
                m_Conversions = new ConvertDelegate[43][];

            // -- BoolColumn --
            m_Conversions[(int)DataTypeID.BoolColumn] = new ConvertDelegate[43];

            // Bool to ...
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( IdenticalConversion                      );  // bool   -> bool                     
            // Numeric targets in the bool row go through generic helpers closed over bool, as
            // ToSInt8<bool> does here. A closed generic method group must be compatible with
            // ConvertDelegate or this delegate creation does not compile. Changing a helper's
            // parameter list therefore affects the bool row and all eight integer rows, which name
            // the same generic with their own type argument.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( ToSInt8                    <bool>  );  // bool   -> int8                   
            // A lookup with source BoolColumn and target UInt8Column yields ToUInt8<bool>. Signed
            // and unsigned targets of the same width are separate cells with separate helpers.
            // Like each integer row, the bool row carries both a signed and an unsigned entry for
            // 8, 16, 32 and 64 bits.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( ToUInt8                    <bool>  );  // bool   -> uint8                  
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( ToSInt16                   <bool>  );  // bool   -> signed 16               
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( ToUInt16                   <bool>  );  // bool   -> unsigned 16               
            // The table holds exactly one delegate per pair and composes nothing. Bool to signed
            // 32 is this single call; it does not pass through int8 or int16 on the way.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( ToSInt32                   <bool>  );  // bool   -> signed 32                
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( ToUInt32                   <bool>  );  // bool   -> unsigned 32                
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( ToSInt64                   <bool>  );  // bool   -> signed 64                
            // Bool to unsigned 64 closes ToUInt64 over bool. The int64 row uses the same generic
            // as ToUInt64<long>, where a signed source meets an unsigned target of equal width,
            // and the table wires both cases the same way.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( ToUInt64                   <bool>  );  // bool   -> unsigned 64                
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( ToDouble                   <bool>  );  // bool  -> currency             
            // Only the bool row, the numeric rows and the string rows have a float cell. Interval
            // sources reach the integer and decimal targets but have no float, double or currency
            // cell anywhere in the table.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( ToSingle                   <bool>  );  // bool   -> float                  
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( ToDouble                   <bool>  );  // bool   -> double
            // Numeric and decimal targets share ToDecimal<bool>. In every row that has either of
            // these cells, both hold the same delegate, so the two decimal kinds are never told
            // apart on the target side of this table.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimal                   <bool>  );  // bool   -> decimal
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimal                   <bool>  );  // bool   -> decimal
            // All six string targets of the bool row share the single non-generic BitToString. The
            // three plain string kinds and the three W-prefixed ones get exactly the same
            // delegate, and nothing in this row chooses different handling per string kind.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( BitToString                       );  // bool   -> char                   
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( BitToString                              );  // bool   -> varchar                   
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.LongVarCharColumn] = new ConvertDelegate ( BitToString                              );  // bool   -> longvarchar                   
            // A bool bound for a W-prefixed string kind uses BitToString exactly as a plain char
            // target does. Any difference between the W-prefixed and plain string kinds has to be
            // handled outside the delegate chosen here.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( BitToString                              );  // bool   -> wchar                   
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.WVarCharColumn] 	 = new ConvertDelegate ( BitToString                              );  // bool   -> wvarchar                   
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.WLongVarCharColumn] = new ConvertDelegate ( BitToString                              );  // bool   -> wlongvarchar                   
            // Bool reaches the six single-field interval kinds, year through second, through
            // generic ToInterval helpers. The compound kinds, such as year-to-month, have no cell
            // in this row and read back as null.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( ToIntervalYear             <bool>  );  // bool   -> interval year
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( ToIntervalMonth            <bool>  );  // bool   -> interval month
            // For example, source BoolColumn with target IntervalDayColumn resolves to
            // ToIntervalDay<bool>. Each interval field has one generic helper, and each source row
            // supplies its own type argument, in the same way as the numeric targets above.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( ToIntervalDay            <bool>  );  // bool   -> interval day
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( ToIntervalHour             <bool>  );  // bool   -> interval hour
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( ToIntervalMinute             <bool>  );  // bool   -> interval minute
            // The bool row ends with 26 assigned cells: itself, eight integer widths, currency,
            // float, double, two decimal kinds, six strings and six single-field intervals. The
            // other 17 slots stay null, including Date, Time, Timestamp, TimestampWithTimezone,
            // UniqueIdentifier and the binary targets, so bool cannot reach any of them through
            // this table.
            m_Conversions[(int)DataTypeID.BoolColumn][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( ToIntervalSecond             <bool>  );  // bool   -> interval second
			
            // --Int8Column --
            m_Conversions[(int)DataTypeID.Int8Column] = new ConvertDelegate[43];

            // Int8 to ..
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( ToBit                     <sbyte>  );  // int8  -> bool       
            // IdenticalConversion fills every assigned same-type cell in this method except the
            // NumericColumn and DecimalColumn diagonals, which use DecimalToDecimal. Here it
            // covers int8 to int8.
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( IdenticalConversion                       );  // int8  -> int8       
            // Signed-to-unsigned pairs get no special delegate. Int8 to uint8 uses the same
            // ToUInt8 generic as every other row with this target, closed over sbyte. How a
            // negative input turns out is decided inside that helper, not by this table.
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( ToUInt8                   <sbyte>  );  // int8  -> uint8
            // Widening pairs such as int8 to signed 16 are wired exactly like narrowing ones. The
            // table records no direction of range loss, and ToSInt16<sbyte> is the whole
            // conversion for this pair.
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( ToSInt16                  <sbyte>  );  // int8  -> signed 16
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( ToUInt16                  <sbyte>  );  // int8  -> unsigned 16
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( ToSInt32                  <sbyte>  );  // int8  -> signed 32
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( ToUInt32                  <sbyte>  );  // int8  -> unsigned 32
            // Every integer row, this one included, has all eight integer targets, so any integer
            // width converts to any other in one lookup. For an sbyte source, the signed 64 cell
            // is ToSInt64<sbyte>.
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( ToSInt64                  <sbyte>  );  // int8  -> signed 64
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( ToUInt64                  <sbyte>  );  // int8  -> unsigned 64
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( ToDouble                  <sbyte>  );  // int8->currency
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( ToSingle                  <sbyte>  );  // int8  -> float
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( ToDouble                  <sbyte>  );  // int8  -> double
            // ToDecimal<sbyte> serves both decimal targets. The integer rows reach decimals
            // through this generic helper. Double, single and string sources use the non-generic
            // ToDecimalDouble, ToDecimalSingle and StringToDecimal instead.
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimal                  <sbyte>  );  // int8  -> decimal
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimal                  <sbyte>  );  // int8  -> decimal
            // The six string cells of every integer row share WholeNumberToString, which is not
            // generic. One method receives sbyte here and each other width in the rows that
            // follow, and the table passes it no type argument to tell them apart.
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( WholeNumberToString                       );  // int8  -> Char
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // int8  -> VarChar
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // int8  -> LongVarChar
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // int8  -> WChar
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // int8  -> WVarChar
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // int8  -> WLongVarChar
            // Integer sources reach only the six single-field interval kinds. No integer row has a
            // year-to-month or day-time compound cell, so those pairs read back as null.
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( ToIntervalYear             <sbyte>  );  // int8  -> interval year
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( ToIntervalMonth            <sbyte>  );  // int8  -> interval month
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( ToIntervalDay            <sbyte>  );  // int8  -> interval day
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( ToIntervalHour             <sbyte>  );  // int8  -> interval hour
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( ToIntervalMinute             <sbyte>  );  // int8  -> interval minute
            // The int8 row ends with 26 assigned cells: bool, eight integer widths including
            // itself, currency, float, double, two decimal kinds, six strings and six intervals.
            // The remaining 17 slots stay null.
            m_Conversions[(int)DataTypeID.Int8Column][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( ToIntervalSecond             <sbyte>  );  // int8  -> interval second
			

            // -- UInt8Column --
            m_Conversions[(int)DataTypeID.UInt8Column] = new ConvertDelegate[43];

            // UInt8 to...
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( ToBit                      <byte>  );  // uint8  -> bool  
            // Every generic in the uint8 row is closed over byte. A lookup with source UInt8Column
            // and target Int8Column returns this ToSInt8<byte>, an unsigned-to-signed narrowing
            // that is wired the same as any other integer pair.
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( ToSInt8                    <byte>  );  // uint8  -> int8  
            // The uint8 diagonal is IdenticalConversion, so a same-type request follows the same
            // route as every other non-decimal diagonal in the table.
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( IdenticalConversion                       );  // uint8  -> uint8 
            // Moving from byte to signed 16 uses ToSInt16<byte>. Because the helpers are generic
            // over the source, each row is identified by its type argument. A row copied for
            // another integer kind needs that argument changed on all 19 generic cells; in this
            // row those are bool, seven integer targets, five floating and decimal targets, and
            // six intervals.
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( ToSInt16                   <byte>  );  // uint8  -> signed 16             
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( ToUInt16                   <byte>  );  // uint8  -> unsigned 16             
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( ToSInt32                   <byte>  );  // uint8  -> signed 32              
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( ToUInt32                   <byte>  );  // uint8  -> unsigned 32              
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( ToSInt64                   <byte>  );  // uint8  -> signed 64              
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( ToUInt64                   <byte>  );  // uint8  -> unsigned 64              
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( ToDouble                   <byte>  );  // uint8  -> currency               
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( ToSingle                   <byte>  );  // uint8  -> float                
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( ToDouble                   <byte>  );  // uint8  -> double
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimal                   <byte>  );  // uint8  -> decimal
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimal                   <byte>  );  // uint8  -> decimal
            // Because every integer row shares WholeNumberToString for its string cells, a change
            // to that method alters string output for all eight integer widths at once, 48 cells
            // in total.
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( WholeNumberToString                       );  // uint8  -> char
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // uint8  -> varchar
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // uint8  -> longvarchar
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // uint8  -> wchar
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // uint8  -> wvarchar
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // uint8  -> wlongvarchar
            // The interval helpers take byte here. ToIntervalYear<byte> backs the cell for source
            // UInt8Column and target IntervalYearColumn.
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( ToIntervalYear             <byte>  );  // uint8  -> interval year
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( ToIntervalMonth            <byte>  );  // uint8  -> interval month
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( ToIntervalDay            <byte>  );  // uint8  -> interval day
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( ToIntervalHour             <byte>  );  // uint8  -> interval hour
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( ToIntervalMinute             <byte>  );  // uint8  -> interval minute
            // The second-interval target ends the uint8 row. As in the other integer rows, the
            // compound interval, date, time, Guid and binary targets stay null.
            m_Conversions[(int)DataTypeID.UInt8Column][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( ToIntervalSecond             <byte>  );  // uint8  -> interval second
			
            // --Int16Column --
            m_Conversions[(int)DataTypeID.Int16Column] = new ConvertDelegate[43];

            // Int16 to ...
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( ToBit                      <short>  );  // signed 16  -> bool  
            // The signed 16 row closes each generic over short. Source Int16Column with target
            // Int8Column yields ToSInt8<short>, a narrowing from 16 to 8 bits that is handled
            // entirely inside that helper.
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( ToSInt8                    <short>  );  // signed 16  -> int8  
            // Signed 16 to uint8 narrows both width and sign in one call, ToUInt8<short>. The
            // table offers no intermediate step through int8 or uint16.
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( ToUInt8                    <short>  );  // signed 16  -> uint8
            // Diagonal for short. Like every integer diagonal, it is the only IdenticalConversion
            // in its row.
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( IdenticalConversion                       );  // signed 16  -> signed 16             
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( ToUInt16                   <short>  );  // signed 16  -> unsigned 16             
            // Widening to signed 32 is ToSInt32<short>. Integer rows use IdenticalConversion only
            // on the diagonal, so every cross-width pair goes through a helper, even where the
            // source range fits inside the target.
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( ToSInt32                   <short>  );  // signed 16  -> signed 32              
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( ToUInt32                   <short>  );  // signed 16  -> unsigned 32              
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( ToSInt64                   <short>  );  // signed 16  -> signed 64              
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( ToUInt64                   <short>  );  // signed 16  -> unsigned 64              
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( ToDouble                   <short>  );  // signed 16  -> currency               
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( ToSingle                   <short>  );  // signed 16  -> float                
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( ToDouble                   <short>  );  // signed 16  -> double
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimal                   <short>  );  // signed 16  -> decimal
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimal                   <short>  );  // signed 16  -> decimal
            // A short bound for char, and the five other string kinds below it, reaches
            // WholeNumberToString, the same method the sbyte and byte rows use.
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( WholeNumberToString                       );  // signed 16  -> Char
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 16  -> VarChar
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 16  -> LongVarChar
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 16  -> WChar
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 16  -> WVarChar
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 16  -> WLongVarChar
            // Year interval from signed 16 uses ToIntervalYear<short>. Each of the six interval
            // cells names a different generic, one per field, and all are closed over the row's
            // type.
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( ToIntervalYear             <short>  );  // signed 16  -> interval year
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( ToIntervalMonth            <short>  );  // signed 16  -> interval month
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( ToIntervalDay            <short>  );  // signed 16  -> interval day
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( ToIntervalHour             <short>  );  // signed 16  -> interval hour
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( ToIntervalMinute             <short>  );  // signed 16  -> interval minute
            // The signed 16 row ends with the second interval, giving the same 26-cell layout as
            // the integer rows above.
            m_Conversions[(int)DataTypeID.Int16Column][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( ToIntervalSecond             <short>  );  // signed 16  -> interval second
			

            // -- UInt16Column --
            m_Conversions[(int)DataTypeID.UInt16Column] = new ConvertDelegate[43];

            // Uint16 to ..
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.BoolColumn]        = new ConvertDelegate ( ToBit            <ushort>  );  // unsigned 16 -> bool       
            // In the unsigned 16 row, every generic is closed over ushort. For example, source
            // UInt16Column with target Int8Column is ToSInt8<ushort>.
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.Int8Column]        = new ConvertDelegate ( ToSInt8          <ushort>  );  // unsigned 16 -> int8       
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.UInt8Column]         = new ConvertDelegate ( ToUInt8          <ushort>  );  // unsigned 16 -> uint8
            // Unsigned 16 to signed 16 keeps the width but changes signedness. It is an ordinary
            // generic cell, ToSInt16<ushort>, not IdenticalConversion, so values above the signed
            // range are left to that helper.
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.Int16Column]        = new ConvertDelegate ( ToSInt16         <ushort>  );  // unsigned 16 -> signed 16
            // The ushort diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.UInt16Column]        = new ConvertDelegate ( IdenticalConversion                );  // unsigned 16 -> unsigned 16
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.Int32Column]        = new ConvertDelegate ( ToSInt32         <ushort>  );  // unsigned 16 -> signed 32
            // Unsigned 16 to unsigned 32 widens without a sign change, yet it still gets the
            // generic ToUInt32<ushort> rather than a pass-through.
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.UInt32Column]         = new ConvertDelegate ( ToUInt32         <ushort>  );  // unsigned 16 -> unsigned 32
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.Int64Column]        = new ConvertDelegate ( ToSInt64         <ushort>  );  // unsigned 16 -> signed 64
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.UInt64Column]         = new ConvertDelegate ( ToUInt64         <ushort>  );  // unsigned 16 -> unsigned 64
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( ToDouble         <ushort>  );  // unsigned 16 -> currency
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.SingleColumn]       = new ConvertDelegate ( ToSingle         <ushort>  );  // unsigned 16 -> float
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.DoubleColumn]       = new ConvertDelegate ( ToDouble         <ushort>  );  // unsigned 16 -> double
            // Both decimal targets of the ushort row hold ToDecimal<ushort>.
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.NumericColumn]        = new ConvertDelegate ( ToDecimal         <ushort>  );  // unsigned 16 -> decimal
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.DecimalColumn]        = new ConvertDelegate ( ToDecimal         <ushort>  );  // unsigned 16 -> decimal
            // Unsigned 16 to char uses the non-generic WholeNumberToString, like every string cell
            // of every integer row.
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.CharColumn]       = new ConvertDelegate ( WholeNumberToString                );  // unsigned 16 -> char
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 16 -> varchar
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 16 -> longvarchar
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 16 -> wchar
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 16 -> wvarchar
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 16 -> wlongvarchar
            // The ushort row gives the single-field intervals generic helpers closed over ushort,
            // and it has no compound interval cells.
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.IntervalYearColumn]        = new ConvertDelegate ( ToIntervalYear              <ushort> );  // unsigned 16 -> interval year
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.IntervalMonthColumn]        = new ConvertDelegate ( ToIntervalMonth             <ushort> );  // unsigned 16 -> interval month
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.IntervalDayColumn]          = new ConvertDelegate ( ToIntervalDay             <ushort> );  // unsigned 16 -> interval day
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( ToIntervalHour              <ushort> );  // unsigned 16 -> interval hour
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.IntervalMinuteColumn]       = new ConvertDelegate ( ToIntervalMinute              <ushort> );  // unsigned 16 -> interval minute
            // Last cell of the unsigned 16 row. As above, 26 cells are assigned and 17 stay null.
            m_Conversions[(int)DataTypeID.UInt16Column][(int)DataTypeID.IntervalSecondColumn]       = new ConvertDelegate ( ToIntervalSecond              <ushort> );  // unsigned 16 -> interval second
			
            // -- Int32Column --
            m_Conversions[(int)DataTypeID.Int32Column] = new ConvertDelegate[43];

            // Int32 to ...
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( ToBit                      <int>  );  // signed 32  -> bool
            // The signed 32 row closes each generic over int. Narrowing to int8 uses ToSInt8<int>.
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( ToSInt8                    <int>  );  // signed 32  -> int8
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( ToUInt8                    <int>  );  // signed 32  -> uint8
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( ToSInt16                   <int>  );  // signed 32  -> signed 16
            // Signed 32 to unsigned 16 narrows and changes sign at once, through ToUInt16<int>.
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( ToUInt16                   <int>  );  // signed 32  -> unsigned 16
            // The int diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( IdenticalConversion                       );  // signed 32  -> signed 32
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( ToUInt32                   <int>  );  // signed 32 -> unsigned 32
            // An int widens to signed 64 through ToSInt64<int>. As in every integer row, no
            // widening pair is shortcut to IdenticalConversion.
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( ToSInt64                   <int>  );  // signed 32 -> signed 64
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( ToUInt64                   <int>  );  // signed 32 -> unsigned 64
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( ToDouble                   <int>  );  // signed 32 -> currency
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( ToSingle                   <int>  );  // signed 32 -> float
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( ToDouble                   <int>  );  // signed 32 -> double
            // ToDecimal<int> backs both the numeric and the decimal target of the signed 32 row.
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimal                   <int>  );  // signed 32 -> decimal
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimal                   <int>  );  // signed 32 -> decimal
            // Signed 32 to each of the six string kinds is WholeNumberToString.
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( WholeNumberToString                       );  // signed 32 -> char
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 32 -> varchar
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 32 -> longvarchar
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.WCharColumn ]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 32 -> wchar
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.WVarCharColumn ]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 32 -> wvarchar
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.WLongVarCharColumn ]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 32 -> wlongvarchar
            // The year interval from signed 32 uses ToIntervalYear<int>. The six interval generics
            // are closed over int, just as the numeric generics in this row are.
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( ToIntervalYear             <int>  );  // signed 32 -> interval year
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( ToIntervalMonth            <int>  );  // signed 32 -> interval month
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( ToIntervalDay            <int>  );  // signed 32 -> interval day
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( ToIntervalHour             <int>  );  // signed 32 -> interval hour
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( ToIntervalMinute             <int>  );  // signed 32 -> interval minute
            // End of the signed 32 row, the same 26-cell layout as the other integer rows.
            m_Conversions[(int)DataTypeID.Int32Column][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( ToIntervalSecond             <int>  );  // signed 32 -> interval second
			

            // -- UInt32Column --
            m_Conversions[(int)DataTypeID.UInt32Column] = new ConvertDelegate[43];

            // Uint32 to ...
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( ToBit                      <uint>  );  // unsigned 32  -> bool     
            // The unsigned 32 row closes each generic over uint. Unsigned 32 to int8 narrows
            // through ToSInt8<uint>.
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( ToSInt8                    <uint>  );  // unsigned 32  -> int8     
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( ToUInt8                    <uint>  );  // unsigned 32  -> uint8
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( ToSInt16                   <uint>  );  // unsigned 32  -> signed 16
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( ToUInt16                   <uint>  );  // unsigned 32  -> unsigned 16
            // Unsigned 32 to signed 32 keeps the width and changes the sign through
            // ToSInt32<uint>. Values above the signed range are handled inside that helper.
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( ToSInt32                   <uint>  );  // unsigned 32  -> signed 32
            // The uint diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( IdenticalConversion                       );  // unsigned 32  -> unsigned 32
            // Unsigned 32 to signed 64 goes through ToSInt64<uint>, the generic widening route.
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( ToSInt64                   <uint>  );  // unsigned 32  -> signed 64
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( ToUInt64                   <uint>  );  // unsigned 32  -> unsigned 64
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( ToDouble                   <uint>  );  // unsigned 32  -> currency
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( ToSingle                   <uint>  );  // unsigned 32  -> float
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( ToDouble                   <uint>  );  // unsigned 32  -> double
            // Both decimal targets use ToDecimal<uint>.
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimal                   <uint>  );  // unsigned 32  -> decimal
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimal                   <uint>  );  // unsigned 32  -> decimal
            // WholeNumberToString covers the six string targets here as well.
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 32  -> char
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 32  -> varchar
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 32  -> longvarchar
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 32  -> wchar
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 32  -> wvarchar
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 32  -> wlongvarchar
            // The interval cells of the unsigned 32 row close the ToInterval generics over uint.
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( ToIntervalYear            <uint>  );  // unsigned 32  -> interval year
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( ToIntervalMonth            <uint>  );  // unsigned 32  -> interval month
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( ToIntervalDay            <uint>  );  // unsigned 32  -> interval day
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( ToIntervalHour             <uint>  );  // unsigned 32  -> interval hour
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( ToIntervalMinute             <uint>  );  // unsigned 32  -> interval minute
            // The unsigned 32 row closes with the second interval.
            m_Conversions[(int)DataTypeID.UInt32Column][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( ToIntervalSecond             <uint>  );  // unsigned 32  -> interval second
			
            // -- Int64Column --
            m_Conversions[(int)DataTypeID.Int64Column] = new ConvertDelegate[43];

            // Int64 to...
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( ToBit                      <long>  );  // signed 64  -> bool  
            // The signed 64 row closes each generic over long. Narrowing from 64 bits to int8 is
            // ToSInt8<long>.
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( ToSInt8                    <long>  );  // signed 64  -> int8  
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( ToUInt8                    <long>  );  // signed 64  -> uint8
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( ToSInt16                   <long>  );  // signed 64  -> signed 16
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( ToUInt16                   <long>  );  // signed 64  -> unsigned 16
            // Signed 64 to signed 32 narrows through ToSInt32<long>. Whatever happens to values
            // outside the int range is decided in that helper.
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( ToSInt32                   <long>  );  // signed 64  -> signed 32
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( ToUInt32                   <long>  );  // signed 64  -> unsigned 32
            // The long diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( IdenticalConversion                       );  // signed 64  -> signed 64
            // Signed 64 to unsigned 64 has equal width but a different sign, and it is wired
            // through ToUInt64<long> like any other cross-type integer pair.
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( ToUInt64                   <long>  );  // signed 64 -> unsigned 64
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( ToDouble                   <long>  );  // signed 64->currency
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( ToSingle                   <long>  );  // signed 64  -> float
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( ToDouble                   <long>  );  // signed 64  -> double
            // ToDecimal<long> serves the numeric target and the decimal target alike.
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimal                   <long>  );  // signed 64  -> decimal
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimal                   <long>  );  // signed 64  -> decimal
            // Long sources share WholeNumberToString with every other integer width.
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( WholeNumberToString                       );  // signed 64  -> char
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 64  -> varchar
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 64  -> longvarchar
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 64  -> wchar
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 64  -> wvarchar
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // signed 64  -> wlongvarchar
            // The intervals from signed 64 are ToIntervalYear<long> and its five siblings.
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( ToIntervalYear                   <long>  );  // signed 64  -> interval year
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( ToIntervalMonth                   <long>  );  // signed 64  -> interval month
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( ToIntervalDay                   <long>  );  // signed 64  -> interval day
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( ToIntervalHour                   <long>  );  // signed 64  -> interval hour
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( ToIntervalMinute                   <long>  );  // signed 64  -> interval minute
            // The signed 64 row ends here with 26 assigned cells.
            m_Conversions[(int)DataTypeID.Int64Column][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( ToIntervalSecond                   <long>  );  // signed 64  -> interval second

            // -- UInt64Column --
            m_Conversions[(int)DataTypeID.UInt64Column] = new ConvertDelegate[43];

            // Uint64 to ...
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( ToBit                      <ulong>  );  // unsigned 64  -> bool    
            // The unsigned 64 row closes each generic over ulong. Narrowing from the widest
            // unsigned width to int8 is ToSInt8<ulong>.
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( ToSInt8                    <ulong>  );  // unsigned 64  -> int8    
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( ToUInt8                    <ulong>  );  // unsigned 64  -> uint8
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( ToSInt16                   <ulong>  );  // unsigned 64  -> signed 16
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( ToUInt16                   <ulong>  );  // unsigned 64  -> unsigned 16
            // Unsigned 64 to signed 32 narrows and changes sign through ToSInt32<ulong>.
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( ToSInt32                   <ulong>  );  // unsigned 64  -> signed 32
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( ToUInt32                   <ulong>  );  // unsigned 64  -> unsigned 32
            // Unsigned 64 to signed 64 is ToSInt64<ulong>. It is a same-width sign change, handled
            // like the other integer pairs.
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( ToSInt64                   <ulong>  );  // unsigned 64  -> signed 64
            // The ulong diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( IdenticalConversion                       );  // unsigned 64 -> unsigned 64
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( ToDouble                   <ulong>  );  // unsigned 64  -> currency
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( ToSingle                   <ulong>  );  // unsigned 64  -> float
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( ToDouble                   <ulong>  );  // unsigned 64  -> double
            // Both decimal targets use ToDecimal<ulong>.
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimal                   <ulong>  );  // unsigned 64  -> decimal
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimal                   <ulong>  );  // unsigned 64  -> decimal
            // Unsigned 64 to char and the other five string kinds use WholeNumberToString.
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 64  -> char
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 64  -> varchar
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 64  -> longvarchar
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 64  -> wchar
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 64  -> wvarchar
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( WholeNumberToString                       );  // unsigned 64  -> wlongvarchar
            // Single-field intervals from ulong use the generic ToInterval helpers closed over
            // ulong.
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( ToIntervalYear            <ulong>  );  // unsigned 64  -> interval year
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( ToIntervalMonth            <ulong>  );  // unsigned 64  -> interval month
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( ToIntervalDay            <ulong>  );  // unsigned 64  -> interval day
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( ToIntervalHour             <ulong>  );  // unsigned 64  -> interval hour
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( ToIntervalMinute             <ulong>  );  // unsigned 64  -> interval minute
            // This closes the last integer row. The eight integer rows share one layout and differ
            // only in their type argument and in where IdenticalConversion sits on the diagonal.
            m_Conversions[(int)DataTypeID.UInt64Column][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( ToIntervalSecond             <ulong>  );  // unsigned 64  -> interval second
			

            // -- DoubleColumn --
            m_Conversions[(int)DataTypeID.DoubleColumn] = new ConvertDelegate[43];

            // Double to ...
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( DoubleToBit                       );  // double -> bool       
            // Double sources do not use the generic integer helpers. Bool and each integer target
            // have a dedicated DoubleToX method, while the float target below still uses the
            // generic ToSingle<double>.
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( DoubleToSInt8                     );  // double -> int8       
            // Double to uint8 is DoubleToUInt8. The currency row names the same method, so its
            // handling of fractional or out-of-range input applies to both sources.
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( DoubleToUInt8                     );  // double -> uint8
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( DoubleToSInt16                    );  // double -> signed 16
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( DoubleToUInt16                    );  // double -> unsigned 16
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( DoubleToSInt32                    );  // double -> signed 32
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( DoubleToUInt32                    );  // double -> unsigned 32
            // Double to signed 64 is DoubleToSInt64. Each integer width has its own double method,
            // eight in all, plus DoubleToBit.
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( DoubleToSInt64                    );  // double -> signed 64
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( DoubleToUInt64                    );  // double -> unsigned 64
            // A double reaches currency through IdenticalConversion, the same delegate as double
            // to double. Together with the currency row below, which assigns IdenticalConversion
            // back to double, values move between the two kinds in either direction without going
            // through a helper.
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( IdenticalConversion                       );  // double ->currency
            // Double to float uses the generic ToSingle closed over double. This is the same
            // generic the integer rows use for float, now with double as its type argument.
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( ToSingle                  <double>  );  // double -> float
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( IdenticalConversion                       );  // double -> double
            // Both decimal targets take the non-generic ToDecimalDouble rather than
            // ToDecimal<double>.
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimalDouble                   );  // double -> decimal
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimalDouble                   );  // double -> decimal
            // Double to the six string kinds goes through DoubleToString, which is separate from
            // the WholeNumberToString used by the integer rows.
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( DoubleToString                    );  // double -> char
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( DoubleToString                    );  // double -> varchar
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( DoubleToString                    );  // double -> longvarchar
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( DoubleToString                    );  // double -> wchar
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( DoubleToString                    );  // double -> wvarchar
            // The double row has no interval, date, time, Guid or binary cell. A double bound for
            // an interval therefore reads back as null, unlike integer and decimal sources, which
            // reach the six single-field intervals.
            m_Conversions[(int)DataTypeID.DoubleColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( DoubleToString                    );  // double -> wlongvarchar
			
            // -- SingleColumn --
            m_Conversions[(int)DataTypeID.SingleColumn] = new ConvertDelegate[43];

            // Single to ...
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( SingleToBit                       );  // single -> bool       
            // Single sources, like double ones, use dedicated SingleToX methods for bool and every
            // integer width. These are separate from the DoubleToX methods, so changing a double
            // method leaves the single row untouched.
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( SingleToSInt8                     );  // single -> int8       
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( SingleToUInt8                     );  // single -> uint8
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( SingleToSInt16                    );  // single -> signed 16
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( SingleToUInt16                    );  // single -> unsigned 16
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( SingleToSInt32                    );  // single -> signed 32
            // Single to unsigned 32 is SingleToUInt32.
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( SingleToUInt32                    );  // single -> unsigned 32
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( SingleToSInt64                    );  // single -> signed 64
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( SingleToUInt64                    );  // single -> unsigned 64
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( ToDouble                  <float>  );  // single -> currency
            // The single diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( IdenticalConversion                       );  // single -> float
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( ToDouble                  <float>  );  // single -> double
            // Both decimal targets of the single row take ToDecimalSingle, which is distinct from
            // ToDecimalDouble.
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimalSingle                   );  // single -> decimal
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimalSingle                   );  // single -> decimal
            // Single to string uses its own SingleToString, not DoubleToString.
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( SingleToString                    );  // single -> char
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( SingleToString                    );  // single -> varchar
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( SingleToString                    );  // single -> longvarchar
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( SingleToString                    );  // single -> wchar
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( SingleToString                    );  // single -> wvarchar
            // Like the double row, the single row stops at the string targets. Interval, date,
            // time, Guid and binary cells stay null.
            m_Conversions[(int)DataTypeID.SingleColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( SingleToString                    );  // single -> wlongvarchar
			

            // -- Currency --
            m_Conversions[(int)DataTypeID.CurrencyColumn] = new ConvertDelegate[43];


            // Double to ...
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( DoubleToBit                       );  // double -> bool       
            // The currency row repeats the double row delegate for delegate. A currency source is
            // therefore handed to DoubleToSInt8 and the other methods for double values, and
            // changing any of those methods also changes currency conversions.
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( DoubleToSInt8                     );  // double -> int8       
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( DoubleToUInt8                     );  // double -> uint8
            // A lookup with source CurrencyColumn and target Int16Column yields DoubleToSInt16,
            // the same delegate as the double row's cell.
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( DoubleToSInt16                    );  // double -> signed 16
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( DoubleToUInt16                    );  // double -> unsigned 16
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( DoubleToSInt32                    );  // double -> signed 32
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( DoubleToUInt32                    );  // double -> unsigned 32
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( DoubleToSInt64                    );  // double -> signed 64
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( DoubleToUInt64                    );  // double -> unsigned 64
            // The currency diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( IdenticalConversion                       );  // double ->currency
            // Currency to float closes ToSingle over double, not over a separate currency type. It
            // is the same closed generic as the double row's float cell.
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( ToSingle                  <double>  );  // double -> float
            // Currency to double is IdenticalConversion, as double to currency is above, so a
            // value moves between these two kinds without any helper.
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( IdenticalConversion                       );  // double -> double
            // Currency to either decimal kind uses ToDecimalDouble.
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( ToDecimalDouble                   );  // double -> decimal
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( ToDecimalDouble                   );  // double -> decimal
            // Currency to the string kinds reuses DoubleToString. No dedicated currency formatting
            // method is assigned anywhere in this table.
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( DoubleToString                    );  // double -> char
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( DoubleToString                    );  // double -> varchar
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( DoubleToString                    );  // double -> longvarchar
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( DoubleToString                    );  // double -> wchar
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( DoubleToString                    );  // double -> wvarchar
            // As in the double row, no interval, date, time, Guid or binary target is assigned for
            // currency.
            m_Conversions[(int)DataTypeID.CurrencyColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( DoubleToString                    );  // double -> wlongvarchar

            // -- NumericColumn --
            m_Conversions[(int)DataTypeID.NumericColumn] = new ConvertDelegate[43];

            // Decimal to ...
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( DecimalToBit                      );  // decimal -> bool       
            // Decimal-family sources use dedicated DecimalToX methods for every target and no
            // generic helpers. The NumericColumn and DecimalColumn rows are identical, cell for
            // cell.
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( DecimalToSInt8                    );  // decimal -> int8       
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( DecimalToUInt8                    );  // decimal -> uint8
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( DecimalToSInt16                   );  // decimal -> signed 16
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.UInt16Column]       = new ConvertDelegate ( DecimalToUInt16                   );  // decimal -> unsigned 16
            // Decimal to signed 32 is DecimalToSInt32.
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( DecimalToSInt32                   );  // decimal -> signed 32
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( DecimalToUInt32                   );  // decimal -> unsigned 32
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( DecimalToSInt64                   );  // decimal -> signed 64
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( DecimalToUInt64                   );  // decimal -> unsigned 64
            // Currency from a decimal source is DecimalToDouble, the same method as the double
            // target two cells below. In every row that has both a currency and a double cell, the
            // two hold the same delegate.
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( DecimalToDouble                   );  // decimal -> currency
            // Decimal to float has its own DecimalToSingle, separate from DecimalToDouble.
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( DecimalToSingle                   );  // decimal -> float
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( DecimalToDouble                   );  // decimal -> double
            // NumericColumn to NumericColumn is DecimalToDecimal rather than IdenticalConversion.
            // The two decimal rows are the only ones whose same-type cell is not
            // IdenticalConversion.
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( DecimalToDecimal               );  // decimal -> decimal
            // DecimalToDecimal also fills the numeric-to-decimal cell, so a same-type decimal
            // request and a cross-type one take the same path.
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( DecimalToDecimal                  );  // decimal -> decimal
            // Decimal to each string kind is DecimalToString.
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( DecimalToString                   );  // decimal -> char
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( DecimalToString                   );  // decimal -> varchar
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( DecimalToString                   );  // decimal -> longvarchar
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( DecimalToString                   );  // decimal -> wchar
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( DecimalToString                   );  // decimal -> wvarchar
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( DecimalToString                   );  // decimal -> wlongvarchar
            // Decimal sources reach the six single-field intervals through DecimalToInterval
            // methods, not the generic ToInterval helpers that the integer rows use. Float, double
            // and currency sources have no interval cells at all.
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( DecimalToIntervalYear             );  // decimal -> interval year
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( DecimalToIntervalMonth             );  // decimal -> interval month
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( DecimalToIntervalDay             );  // decimal -> interval day
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( DecimalToIntervalHour             );  // decimal -> interval hour
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( DecimalToIntervalMinute             );  // decimal -> interval minute
            // Decimal to second interval is the last cell of the numeric row, which assigns 26
            // cells in all.
            m_Conversions[(int)DataTypeID.NumericColumn][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( DecimalToIntervalSecond             );  // decimal -> interval second
			

            // Also allow a decimal to be converted from DecimalColumn.
            // -- DecimalColumn --
            m_Conversions[(int)DataTypeID.DecimalColumn] = new ConvertDelegate[43];

            // Decimal to ...
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( DecimalToBit                      );  // decimal -> bool       
            // The DecimalColumn row copies the NumericColumn row, so a DecimalColumn source
            // reaches the same methods as a NumericColumn source. Keeping the two rows identical
            // means editing both whenever one changes.
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( DecimalToSInt8                    );  // decimal -> int8       
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( DecimalToUInt8                    );  // decimal -> uint8
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( DecimalToSInt16                   );  // decimal -> signed 16
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( DecimalToUInt16                   );  // decimal -> unsigned 16
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( DecimalToSInt32                   );  // decimal -> signed 32
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( DecimalToUInt32                   );  // decimal -> unsigned 32
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( DecimalToSInt64                   );  // decimal -> signed 64
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( DecimalToUInt64                   );  // decimal -> unsigned 64
            // Decimal to currency is DecimalToDouble, as in the numeric row.
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( DecimalToDouble                   );  // decimal -> currency
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( DecimalToSingle                   );  // decimal -> float
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( DecimalToDouble                   );  // decimal -> double
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( DecimalToDecimal               );  // decimal -> decimal
            // The decimal diagonal is DecimalToDecimal, as it is for numeric.
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( DecimalToDecimal                  );  // decimal -> decimal
            // Decimal to the six string kinds is DecimalToString.
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( DecimalToString                   );  // decimal -> char
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( DecimalToString                   );  // decimal -> varchar
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( DecimalToString                   );  // decimal -> longvarchar
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( DecimalToString                   );  // decimal -> wchar
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( DecimalToString                   );  // decimal -> wvarchar
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( DecimalToString                   );  // decimal -> wlongvarchar
            // Decimal to the year interval uses DecimalToIntervalYear, and so on through second,
            // as in the numeric row.
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( DecimalToIntervalYear             );  // decimal -> interval year
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( DecimalToIntervalMonth             );  // decimal -> interval month
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( DecimalToIntervalDay             );  // decimal -> interval day
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( DecimalToIntervalHour             );  // decimal -> interval hour
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( DecimalToIntervalMinute             );  // decimal -> interval minute
            // The DecimalColumn row ends here, matching the NumericColumn row.
            m_Conversions[(int)DataTypeID.DecimalColumn][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( DecimalToIntervalSecond             );  // decimal -> interval second
			
            // -- CharColumn --
            m_Conversions[(int)DataTypeID.CharColumn] = new ConvertDelegate[43];

            // Char to ...
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( StringToBit                    );  // char -> bool       
            // String sources convert to each integer width through a dedicated StringToX method
            // that has no type argument, so all six string rows share the same eight integer
            // methods. A change inside one of those methods affects every string row at once.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( StringToSInt8                     );  // char -> int8       
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( StringToUInt8                     );  // char -> uint8
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( StringToSInt16                    );  // char -> signed 16
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( StringToUInt16                    );  // char -> unsigned 16
            // Char to signed 32 is StringToSInt32.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( StringToSInt32                    );  // char -> signed 32
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( StringToUInt32                    );  // char -> unsigned 32
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( StringToSInt64                    );  // char -> signed 64
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( StringToUInt64                    );  // char -> unsigned 64
            // String rows reach currency through StringToDouble, the same method as the double
            // target. No separate string-to-currency method exists, so text bound for currency
            // goes through exactly the same code as text bound for double.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( StringToDouble                    );  // char -> currency
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( StringToSingle                    );  // char -> float
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( StringToDouble                    );  // char -> double
            // Both decimal targets take StringToDecimal.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( StringToDecimal                    );  // char -> decimal
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( StringToDecimal                    );  // char -> decimal
            // Char to each of the six string kinds, itself included, is IdenticalConversion.
            // Across the six string rows this gives a 6-by-6 block with the same delegate in all
            // 36 cells.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( IdenticalConversion                       );  // char -> char
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // char -> varchar
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // char -> longvarchar
            // Crossing from a plain to a W-prefixed string kind is still IdenticalConversion. This
            // table has no delegate that tells the six string kinds apart, in either direction.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.WCharColumn ]	 = new ConvertDelegate ( IdenticalConversion                       );  // char -> wchar
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // char -> wvarchar
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // char -> wlongvarchar
            // Date, time and timestamp are reached from text through StringToDate, StringToTime
            // and StringToTimestamp. Outside the string rows, only other temporal sources reach
            // these targets.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.DateColumn]	 = new ConvertDelegate ( StringToDate                     );  // char -> date
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.TimeColumn]	 = new ConvertDelegate ( StringToTime                     );  // char -> Time
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.TimestampColumn]	 = new ConvertDelegate ( StringToTimestamp                     );  // char -> Timestamp
            // The string rows are the only sources other than Guid itself with a
            // UniqueIdentifierColumn cell, so StringToGuid is the only way to turn another kind
            // into a Guid through this table.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.UniqueIdentifierColumn]	 = new ConvertDelegate ( StringToGuid                     );  // char -> Guid
            // Text converts to each single-field interval through its own method, one per field
            // from year to second.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( StringToYearInterval             );  // string -> interval year
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( StringToMonthInterval             );  // string -> interval month
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( StringToDayInterval             );  // string -> interval day
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( StringToHourInterval             );  // string -> interval hour
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( StringToMinuteInterval             );  // string -> interval minute
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( StringToSecondInterval             );  // string -> interval second
            // The string rows are the only non-interval sources with compound interval cells. A
            // numeric source cannot reach year-to-month or any day-time compound kind in one
            // lookup.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalYearMonthColumn ]       = new ConvertDelegate ( StringToYearToMonthInterval             );  // string -> interval ym
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalDayHourColumn ]       = new ConvertDelegate ( StringToDayToHourInterval             );  // string -> interval dh
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalDayMinuteColumn ]       = new ConvertDelegate ( StringToDayToMinuteInterval             );  // string -> interval dn
            // Text to day-to-second uses StringToDayToSecondInterval, which is distinct from the
            // day-to-minute and day-to-hour string methods on the neighbouring cells.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalDaySecondColumn ]     = new ConvertDelegate ( StringToDayToSecondInterval             );  // string -> interval ds
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalHourMinuteColumn ]     = new ConvertDelegate ( StringToHourToMinuteInterval             );  // string -> interval hn
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalHourSecondColumn ]     = new ConvertDelegate ( StringToHourToSecondInterval             );  // string -> interval hs
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.IntervalMinuteSecondColumn ]     = new ConvertDelegate ( StringToMinuteToSecondInterval             );  // string -> interval ns
            // Text to TimestampWithTimezone ends the char row with 38 assigned cells. The Null,
            // Variant and three binary targets stay null.
            m_Conversions[(int)DataTypeID.CharColumn][(int)DataTypeID.TimestampWithTimezoneColumn ] = new ConvertDelegate ( StringToDateTimeOffset             ); // string -> DateTimeOffset
								
            // -- VarCharColumn --
            m_Conversions[(int)DataTypeID.VarCharColumn] = new ConvertDelegate[43];

            // VarChar to...
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.BoolColumn]         = new ConvertDelegate ( StringToBit                    );  // varchar -> bool
            // The varchar row is identical to the char row, cell for cell. Since both name the
            // same methods, a change inside StringToBit or another string method reaches every
            // string row, but replacing the delegate in one cell changes only that row.
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.Int8Column]         = new ConvertDelegate ( StringToSInt8                     );  // varchar -> int8
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.UInt8Column]        = new ConvertDelegate ( StringToUInt8                     );  // varchar -> uint8
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.Int16Column]         = new ConvertDelegate ( StringToSInt16                    );  // varchar -> signed 16
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.UInt16Column]        = new ConvertDelegate ( StringToUInt16                    );  // varchar -> unsigned 16
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.Int32Column]         = new ConvertDelegate ( StringToSInt32                    );  // varchar -> signed 32
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.UInt32Column]        = new ConvertDelegate ( StringToUInt32                    );  // varchar -> unsigned 32
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.Int64Column]         = new ConvertDelegate ( StringToSInt64                    );  // varchar -> signed 64
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.UInt64Column]        = new ConvertDelegate ( StringToUInt64                    );  // varchar -> unsigned 64
            // A varchar source bound for currency resolves to StringToDouble. The lookup for
            // source VarCharColumn and target CurrencyColumn returns the same delegate as the
            // double target.
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.CurrencyColumn]      = new ConvertDelegate ( StringToDouble                    );  // varchar -> currency
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.SingleColumn]        = new ConvertDelegate ( StringToSingle                    );  // varchar -> float
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.DoubleColumn]        = new ConvertDelegate ( StringToDouble                    );  // varchar -> double
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.NumericColumn]        = new ConvertDelegate ( StringToDecimal                   );  // varchar -> decimal
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.DecimalColumn]        = new ConvertDelegate ( StringToDecimal                   );  // varchar -> decimal
            // Varchar to char is IdenticalConversion. The table assigns no delegate that differs
            // with the declared length of the string kinds.
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.CharColumn]         = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> char
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> varchar
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> longvarchar
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> wchar
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> wvarchar
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> wlongvarchar
            // Varchar to date is StringToDate, as in the char row.
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.DateColumn]	 = new ConvertDelegate ( StringToDate                      );  // varchar -> date
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.TimeColumn]	 = new ConvertDelegate ( StringToTime                      );  // varchar -> Time
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.TimestampColumn]	 = new ConvertDelegate ( StringToTimestamp                      );  // varchar -> Timestamp
            // Varchar to Guid is StringToGuid.
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.UniqueIdentifierColumn]	 = new ConvertDelegate ( StringToGuid                      );  // varchar -> Guid
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( StringToYearInterval             );  // string -> interval year
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( StringToMonthInterval             );  // string -> interval month
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( StringToDayInterval             );  // string -> interval day
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( StringToHourInterval             );  // string -> interval hour
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( StringToMinuteInterval             );  // string -> interval minute
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( StringToSecondInterval             );  // string -> interval second
            // Varchar to year-to-month is StringToYearToMonthInterval.
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalYearMonthColumn ]       = new ConvertDelegate ( StringToYearToMonthInterval             );  // string -> interval ym
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalDayHourColumn ]       = new ConvertDelegate ( StringToDayToHourInterval             );  // string -> interval dh
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalDayMinuteColumn ]       = new ConvertDelegate ( StringToDayToMinuteInterval             );  // string -> interval dn
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalDaySecondColumn ]     = new ConvertDelegate ( StringToDayToSecondInterval             );  // string -> interval ds
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalHourMinuteColumn ]     = new ConvertDelegate ( StringToHourToMinuteInterval             );  // string -> interval hn
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalHourSecondColumn ]     = new ConvertDelegate ( StringToHourToSecondInterval             );  // string -> interval hs
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.IntervalMinuteSecondColumn ]     = new ConvertDelegate ( StringToMinuteToSecondInterval             );  // string -> interval ns
            // Varchar to TimestampWithTimezone uses StringToDateTimeOffset. Like the char row,
            // this row has 38 cells assigned.
            m_Conversions[(int)DataTypeID.VarCharColumn][(int)DataTypeID.TimestampWithTimezoneColumn ] = new ConvertDelegate ( StringToDateTimeOffset             ); // string -> DateTimeOffset
								
            // -- LongVarCharColumn --
            m_Conversions[(int)DataTypeID.LongVarCharColumn] = new ConvertDelegate[43];

            // LongVarChar to ...
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.BoolColumn]         = new ConvertDelegate ( StringToBit                    );  // longvarchar -> bool
            // Long varchar converts exactly as char and varchar do, and its cells appear in the
            // same order as theirs, so the six string rows can be compared entry by entry.
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.Int8Column]         = new ConvertDelegate ( StringToSInt8                     );  // longvarchar -> int8
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.UInt8Column]        = new ConvertDelegate ( StringToUInt8                     );  // longvarchar -> uint8
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.Int16Column]         = new ConvertDelegate ( StringToSInt16                    );  // longvarchar -> signed 16
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.UInt16Column]        = new ConvertDelegate ( StringToUInt16                    );  // longvarchar -> unsigned 16
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.Int32Column]         = new ConvertDelegate ( StringToSInt32                    );  // longvarchar -> signed 32
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.UInt32Column]        = new ConvertDelegate ( StringToUInt32                    );  // longvarchar -> unsigned 32
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.Int64Column]         = new ConvertDelegate ( StringToSInt64                    );  // longvarchar -> signed 64
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.UInt64Column]        = new ConvertDelegate ( StringToUInt64                    );  // longvarchar -> unsigned 64
            // Long varchar to currency resolves to StringToDouble.
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.CurrencyColumn]      = new ConvertDelegate ( StringToDouble                    );  // longvarchar -> currency
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.SingleColumn]        = new ConvertDelegate ( StringToSingle                    );  // longvarchar -> float
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.DoubleColumn]        = new ConvertDelegate ( StringToDouble                    );  // longvarchar -> double
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.NumericColumn]        = new ConvertDelegate ( StringToDecimal                   );  // longvarchar -> decimal
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.DecimalColumn]        = new ConvertDelegate ( StringToDecimal                   );  // longvarchar -> decimal
            // Long varchar to char is IdenticalConversion.
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.CharColumn]         = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> char
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> varchar
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> longvarchar
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> wchar
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> wvarchar
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> wlongvarchar
            // Long varchar to date is StringToDate.
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.DateColumn]	 = new ConvertDelegate ( StringToDate                       );  // longvarchar -> date
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.TimeColumn]	 = new ConvertDelegate ( StringToTime                       );  // longvarchar -> Time
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.TimestampColumn]	 = new ConvertDelegate ( StringToTimestamp                       );  // longvarchar -> Timestamp
            // Long varchar to Guid is StringToGuid.
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.UniqueIdentifierColumn]	 = new ConvertDelegate ( StringToGuid                       );  // longvarchar -> Guid
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( StringToYearInterval             );  // string -> interval year
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( StringToMonthInterval             );  // string -> interval month
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( StringToDayInterval             );  // string -> interval day
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( StringToHourInterval             );  // string -> interval hour
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( StringToMinuteInterval             );  // string -> interval minute
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( StringToSecondInterval             );  // string -> interval second
            // The compound interval cells of the long varchar row use the same seven StringTo
            // methods as the other string rows.
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalYearMonthColumn ]       = new ConvertDelegate ( StringToYearToMonthInterval             );  // string -> interval ym
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalDayHourColumn ]       = new ConvertDelegate ( StringToDayToHourInterval             );  // string -> interval dh
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalDayMinuteColumn ]       = new ConvertDelegate ( StringToDayToMinuteInterval             );  // string -> interval dn
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalDaySecondColumn ]     = new ConvertDelegate ( StringToDayToSecondInterval             );  // string -> interval ds
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalHourMinuteColumn ]     = new ConvertDelegate ( StringToHourToMinuteInterval             );  // string -> interval hn
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalHourSecondColumn ]     = new ConvertDelegate ( StringToHourToSecondInterval             );  // string -> interval hs
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.IntervalMinuteSecondColumn ]     = new ConvertDelegate ( StringToMinuteToSecondInterval             );  // string -> interval ns
            // The long varchar row ends with StringToDateTimeOffset and holds the same 38 cells as
            // char.
            m_Conversions[(int)DataTypeID.LongVarCharColumn][(int)DataTypeID.TimestampWithTimezoneColumn ] = new ConvertDelegate ( StringToDateTimeOffset             ); // string -> DateTimeOffset
								
            // -- WCharColumn --
            m_Conversions[(int)DataTypeID.WCharColumn] = new ConvertDelegate[43];

            // Char to ...
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.BoolColumn  ]        = new ConvertDelegate ( StringToBit                    );  // char -> bool       
            // The WChar row uses the same delegates as the char row. The W prefix changes nothing
            // in which conversion method is chosen.
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.Int8Column  ]        = new ConvertDelegate ( StringToSInt8                     );  // char -> int8       
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( StringToUInt8                     );  // char -> uint8
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.Int16Column ]        = new ConvertDelegate ( StringToSInt16                    );  // char -> signed 16
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.UInt16Column ]        = new ConvertDelegate ( StringToUInt16                    );  // char -> unsigned 16
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.Int32Column  ]        = new ConvertDelegate ( StringToSInt32                    );  // char -> signed 32
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.UInt32Column ]         = new ConvertDelegate ( StringToUInt32                    );  // char -> unsigned 32
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.Int64Column  ]        = new ConvertDelegate ( StringToSInt64                    );  // char -> signed 64
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.UInt64Column ]         = new ConvertDelegate ( StringToUInt64                    );  // char -> unsigned 64
            // WChar to currency is StringToDouble.
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.CurrencyColumn]       = new ConvertDelegate ( StringToDouble                    );  // char -> currency
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.SingleColumn  ]       = new ConvertDelegate ( StringToSingle                    );  // char -> float
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.DoubleColumn  ]       = new ConvertDelegate ( StringToDouble                    );  // char -> double
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.NumericColumn ]        = new ConvertDelegate ( StringToDecimal                    );  // char -> decimal
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.DecimalColumn ]        = new ConvertDelegate ( StringToDecimal                    );  // char -> decimal
            // WChar to char is IdenticalConversion, so moving from a W-prefixed to a plain string
            // kind has no delegate of its own.
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( IdenticalConversion                       );  // char -> char
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // char -> varchar
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // char -> longvarchar
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.WCharColumn ]	 = new ConvertDelegate ( IdenticalConversion                       );  // char -> wchar
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // char -> wvarchar
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // char -> wlongvarchar
            // WChar to date is StringToDate.
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.DateColumn]	 = new ConvertDelegate ( StringToDate                      );  // char -> date
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.TimeColumn]	 = new ConvertDelegate ( StringToTime                      );  // char -> Time
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.TimestampColumn]	 = new ConvertDelegate ( StringToTimestamp                      );  // char -> Timestamp
            // WChar to Guid is StringToGuid, the same method as from a plain char source.
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.UniqueIdentifierColumn]	 = new ConvertDelegate ( StringToGuid                      );  // char -> Guid
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( StringToYearInterval             );  // string -> interval year
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( StringToMonthInterval             );  // string -> interval month
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( StringToDayInterval             );  // string -> interval day
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( StringToHourInterval             );  // string -> interval hour
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( StringToMinuteInterval             );  // string -> interval minute
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( StringToSecondInterval             );  // string -> interval second
            // WChar to year-to-month is StringToYearToMonthInterval.
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalYearMonthColumn ]       = new ConvertDelegate ( StringToYearToMonthInterval             );  // string -> interval ym
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalDayHourColumn ]       = new ConvertDelegate ( StringToDayToHourInterval             );  // string -> interval dh
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalDayMinuteColumn ]       = new ConvertDelegate ( StringToDayToMinuteInterval             );  // string -> interval dn
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalDaySecondColumn ]     = new ConvertDelegate ( StringToDayToSecondInterval             );  // string -> interval ds
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalHourMinuteColumn ]     = new ConvertDelegate ( StringToHourToMinuteInterval             );  // string -> interval hn
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalHourSecondColumn ]     = new ConvertDelegate ( StringToHourToSecondInterval             );  // string -> interval hs
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.IntervalMinuteSecondColumn ]     = new ConvertDelegate ( StringToMinuteToSecondInterval             );  // string -> interval ns
            // The WChar row ends with StringToDateTimeOffset and has 38 assigned cells.
            m_Conversions[(int)DataTypeID.WCharColumn][(int)DataTypeID.TimestampWithTimezoneColumn ] = new ConvertDelegate ( StringToDateTimeOffset             ); // string -> DateTimeOffset
								
            // -- WVarCharColumn --
            m_Conversions[(int)DataTypeID.WVarCharColumn] = new ConvertDelegate[43];

            // VarChar to ...
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.BoolColumn]         = new ConvertDelegate ( StringToBit                    );  // varchar -> bool
            // The WVarChar row matches the varchar row delegate for delegate.
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.Int8Column]         = new ConvertDelegate ( StringToSInt8                     );  // varchar -> int8
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.UInt8Column]        = new ConvertDelegate ( StringToUInt8                     );  // varchar -> uint8
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.Int16Column]         = new ConvertDelegate ( StringToSInt16                    );  // varchar -> signed 16
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.UInt16Column]        = new ConvertDelegate ( StringToUInt16                    );  // varchar -> unsigned 16
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.Int32Column]         = new ConvertDelegate ( StringToSInt32                    );  // varchar -> signed 32
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.UInt32Column]        = new ConvertDelegate ( StringToUInt32                    );  // varchar -> unsigned 32
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.Int64Column]         = new ConvertDelegate ( StringToSInt64                    );  // varchar -> signed 64
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.UInt64Column]        = new ConvertDelegate ( StringToUInt64                    );  // varchar -> unsigned 64
            // WVarChar to currency is StringToDouble.
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.CurrencyColumn]      = new ConvertDelegate ( StringToDouble                    );  // varchar -> currency
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.SingleColumn]        = new ConvertDelegate ( StringToSingle                    );  // varchar -> float
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.DoubleColumn]        = new ConvertDelegate ( StringToDouble                    );  // varchar -> double
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.NumericColumn]        = new ConvertDelegate ( StringToDecimal                   );  // varchar -> decimal
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.DecimalColumn]        = new ConvertDelegate ( StringToDecimal                   );  // varchar -> decimal
            // WVarChar to char is IdenticalConversion.
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.CharColumn]         = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> char
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> varchar
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> longvarchar
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.WCharColumn ]	 = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> wchar
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> wvarchar
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // varchar -> wlongvarchar
            // WVarChar to date is StringToDate.
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.DateColumn]	 = new ConvertDelegate ( StringToDate                      );  // varchar -> date
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.TimeColumn]	 = new ConvertDelegate ( StringToTime                      );  // varchar -> Time
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.TimestampColumn]	 = new ConvertDelegate ( StringToTimestamp                      );  // varchar -> Timestamp
            // WVarChar to Guid is StringToGuid.
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.UniqueIdentifierColumn]	 = new ConvertDelegate ( StringToGuid                      );  // varchar -> Guid
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( StringToYearInterval             );  // string -> interval year
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( StringToMonthInterval             );  // string -> interval month
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( StringToDayInterval             );  // string -> interval day
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( StringToHourInterval             );  // string -> interval hour
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( StringToMinuteInterval             );  // string -> interval minute
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( StringToSecondInterval             );  // string -> interval second
            // WVarChar to year-to-month is StringToYearToMonthInterval.
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalYearMonthColumn ]       = new ConvertDelegate ( StringToYearToMonthInterval             );  // string -> interval ym
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalDayHourColumn ]       = new ConvertDelegate ( StringToDayToHourInterval             );  // string -> interval dh
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalDayMinuteColumn ]       = new ConvertDelegate ( StringToDayToMinuteInterval             );  // string -> interval dn
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalDaySecondColumn ]     = new ConvertDelegate ( StringToDayToSecondInterval             );  // string -> interval ds
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalHourMinuteColumn ]     = new ConvertDelegate ( StringToHourToMinuteInterval             );  // string -> interval hn
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalHourSecondColumn ]     = new ConvertDelegate ( StringToHourToSecondInterval             );  // string -> interval hs
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.IntervalMinuteSecondColumn ]     = new ConvertDelegate ( StringToMinuteToSecondInterval             );  // string -> interval ns
            // The WVarChar row closes with StringToDateTimeOffset and has the same 38 cells as the
            // other string rows.
            m_Conversions[(int)DataTypeID.WVarCharColumn][(int)DataTypeID.TimestampWithTimezoneColumn ] = new ConvertDelegate ( StringToDateTimeOffset             ); // string -> DateTimeOffset
								
            // -- WLongVarCharColumn --
            m_Conversions[(int)DataTypeID.WLongVarCharColumn] = new ConvertDelegate[43];

            // LongVarChar to ...
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.BoolColumn]         = new ConvertDelegate ( StringToBit                    );  // longvarchar -> bool
            // The WLongVarChar row is the last of the six identical string rows.
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.Int8Column]         = new ConvertDelegate ( StringToSInt8                     );  // longvarchar -> int8
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.UInt8Column]        = new ConvertDelegate ( StringToUInt8                     );  // longvarchar -> uint8
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.Int16Column]         = new ConvertDelegate ( StringToSInt16                    );  // longvarchar -> signed 16
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.UInt16Column]        = new ConvertDelegate ( StringToUInt16                    );  // longvarchar -> unsigned 16
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.Int32Column]         = new ConvertDelegate ( StringToSInt32                    );  // longvarchar -> signed 32
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.UInt32Column]        = new ConvertDelegate ( StringToUInt32                    );  // longvarchar -> unsigned 32
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.Int64Column]         = new ConvertDelegate ( StringToSInt64                    );  // longvarchar -> signed 64
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.UInt64Column]        = new ConvertDelegate ( StringToUInt64                    );  // longvarchar -> unsigned 64
            // WLongVarChar to currency is StringToDouble.
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.CurrencyColumn]      = new ConvertDelegate ( StringToDouble                    );  // longvarchar -> currency
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.SingleColumn]        = new ConvertDelegate ( StringToSingle                    );  // longvarchar -> float
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.DoubleColumn]        = new ConvertDelegate ( StringToDouble                    );  // longvarchar -> double
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.NumericColumn]        = new ConvertDelegate ( StringToDecimal                   );  // longvarchar -> decimal
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.DecimalColumn]        = new ConvertDelegate ( StringToDecimal                   );  // longvarchar -> decimal
            // WLongVarChar to char is IdenticalConversion.
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.CharColumn]         = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> char
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> varchar
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> longvarchar
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> wchar
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> wvarchar
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( IdenticalConversion                       );  // longvarchar -> wlongvarchar
            // WLongVarChar to date is StringToDate.
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.DateColumn]	 = new ConvertDelegate ( StringToDate                       );  // longvarchar -> date
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.TimeColumn]	 = new ConvertDelegate ( StringToTime                       );  // longvarchar -> Time
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.TimestampColumn]	 = new ConvertDelegate ( StringToTimestamp                       );  // longvarchar -> Timestamp
            // WLongVarChar to Guid is StringToGuid.
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.UniqueIdentifierColumn]	 = new ConvertDelegate ( StringToGuid                       );  // longvarchar -> Guid
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalYearColumn ]        = new ConvertDelegate ( StringToYearInterval             );  // string -> interval year
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalMonthColumn ]        = new ConvertDelegate ( StringToMonthInterval             );  // string -> interval month
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalDayColumn ]          = new ConvertDelegate ( StringToDayInterval             );  // string -> interval day
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalHourColumn ]         = new ConvertDelegate ( StringToHourInterval             );  // string -> interval hour
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalMinuteColumn ]       = new ConvertDelegate ( StringToMinuteInterval             );  // string -> interval minute
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalSecondColumn ]       = new ConvertDelegate ( StringToSecondInterval             );  // string -> interval second
            // WLongVarChar to year-to-month is StringToYearToMonthInterval.
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalYearMonthColumn ]       = new ConvertDelegate ( StringToYearToMonthInterval             );  // string -> interval ym
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalDayHourColumn ]       = new ConvertDelegate ( StringToDayToHourInterval             );  // string -> interval dh
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalDayMinuteColumn ]       = new ConvertDelegate ( StringToDayToMinuteInterval             );  // string -> interval dn
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalDaySecondColumn ]     = new ConvertDelegate ( StringToDayToSecondInterval             );  // string -> interval ds
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalHourMinuteColumn ]     = new ConvertDelegate ( StringToHourToMinuteInterval             );  // string -> interval hn
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalHourSecondColumn ]     = new ConvertDelegate ( StringToHourToSecondInterval             );  // string -> interval hs
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.IntervalMinuteSecondColumn ]     = new ConvertDelegate ( StringToMinuteToSecondInterval             );  // string -> interval ns
            // The final string cell, WLongVarChar to TimestampWithTimezone, uses
            // StringToDateTimeOffset.
            m_Conversions[(int)DataTypeID.WLongVarCharColumn][(int)DataTypeID.TimestampWithTimezoneColumn ] = new ConvertDelegate ( StringToDateTimeOffset             ); // string -> DateTimeOffset

            // The Null row is allocated but never filled, so every cell in it is null. Allocating
            // it still matters: indexing a row that was never created would throw
            // NullReferenceException, whereas this row yields a null delegate for every target.
            m_Conversions[(int)DataTypeID.NullColumn] = new ConvertDelegate[43];

            // -- Binary --
            m_Conversions[(int)DataTypeID.BinaryColumn] = new ConvertDelegate[43];
            // The binary kinds convert only among themselves. Binary, WVarBinary and
            // WLongVarBinary form a closed 3-by-3 block of IdenticalConversion cells, and no other
            // row targets them, so text or a Guid cannot become binary through this table and
            // binary cannot become them.
            m_Conversions[(int)DataTypeID.BinaryColumn][(int)DataTypeID.BinaryColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // binary -> binary
            // Binary to WVarBinary is IdenticalConversion.
            m_Conversions[(int)DataTypeID.BinaryColumn][(int)DataTypeID.WVarBinaryColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // binary -> varbinary
            // Binary to WLongVarBinary is IdenticalConversion.
            m_Conversions[(int)DataTypeID.BinaryColumn][(int)DataTypeID.WLongVarBinaryColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // binary -> longvarbinary

            // Each binary row needs its own allocation before its cells are set. Assigning into a
            // row that was never created would throw NullReferenceException.
            m_Conversions[(int)DataTypeID.WVarBinaryColumn] = new ConvertDelegate[43];
            m_Conversions[(int)DataTypeID.WVarBinaryColumn][(int)DataTypeID.BinaryColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // varbinary -> binary
            m_Conversions[(int)DataTypeID.WVarBinaryColumn][(int)DataTypeID.WVarBinaryColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // varbinary -> varbinary
            // WVarBinary to WLongVarBinary is IdenticalConversion, like the rest of the binary
            // block.
            m_Conversions[(int)DataTypeID.WVarBinaryColumn][(int)DataTypeID.WLongVarBinaryColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // varbinary -> longvarbinary

            // The WLongVarBinary row, like the other two binary rows, fills only the three binary
            // targets.
            m_Conversions[(int)DataTypeID.WLongVarBinaryColumn] = new ConvertDelegate[43];
            m_Conversions[(int)DataTypeID.WLongVarBinaryColumn][(int)DataTypeID.BinaryColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // longvarbinary -> binary
            m_Conversions[(int)DataTypeID.WLongVarBinaryColumn][(int)DataTypeID.WVarBinaryColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // longvarbinary -> varbinary
            // The WLongVarBinary diagonal completes the 3-by-3 binary block.
            m_Conversions[(int)DataTypeID.WLongVarBinaryColumn][(int)DataTypeID.WLongVarBinaryColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // longvarbinary -> longvarbinary

            // -- UniqueIdentifierColumn --
            m_Conversions[(int)DataTypeID.UniqueIdentifierColumn] = new ConvertDelegate[43];

            // Guid to ...
            m_Conversions[(int)DataTypeID.UniqueIdentifierColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( GuidToString                      );  // guid -> char
            // A Guid converts to the six string kinds through GuidToString. The reverse direction
            // is StringToGuid in the string rows, and together with the Guid diagonal these are
            // the only UniqueIdentifierColumn conversions in the table.
            m_Conversions[(int)DataTypeID.UniqueIdentifierColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( GuidToString                      );  // guid -> varchar
            m_Conversions[(int)DataTypeID.UniqueIdentifierColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( GuidToString                      );  // guid -> longvarchar
            m_Conversions[(int)DataTypeID.UniqueIdentifierColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( GuidToString                      );  // guid -> wchar
            m_Conversions[(int)DataTypeID.UniqueIdentifierColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( GuidToString                      );  // guid -> wvarchar
            m_Conversions[(int)DataTypeID.UniqueIdentifierColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( GuidToString                      );  // guid -> wlongvarchar
            // The Guid diagonal is IdenticalConversion. There are no numeric or binary cells in
            // this row.
            m_Conversions[(int)DataTypeID.UniqueIdentifierColumn][(int)DataTypeID.UniqueIdentifierColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // guid -> guid

            // The Variant row is allocated and left empty, like the Null row, so every lookup from
            // a VariantColumn source returns null rather than throwing.
            m_Conversions[(int)DataTypeID.VariantColumn] = new ConvertDelegate[43];


            // -- DateColumn --
            m_Conversions[(int)DataTypeID.DateColumn] = new ConvertDelegate[43];

            // Date to ...
            m_Conversions[(int)DataTypeID.DateColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( DateToString                      );  // date -> char
            // Dates convert to the six string kinds through DateToString. The date row has no Time
            // cell, so a date cannot become a time through this table, though it can become a
            // timestamp or a timestamp with time zone.
            m_Conversions[(int)DataTypeID.DateColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( DateToString                      );  // date -> varchar
            m_Conversions[(int)DataTypeID.DateColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( DateToString                      );  // date -> longvarchar
            m_Conversions[(int)DataTypeID.DateColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( DateToString                      );  // date -> wchar
            m_Conversions[(int)DataTypeID.DateColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( DateToString                      );  // date -> wvarchar
            m_Conversions[(int)DataTypeID.DateColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( DateToString                      );  // date -> wlongvarchar
            // The date diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.DateColumn][(int)DataTypeID.DateColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // date -> date
            // Date to timestamp uses DateToTimestamp.
            m_Conversions[(int)DataTypeID.DateColumn][(int)DataTypeID.TimestampColumn]	 = new ConvertDelegate ( DateToTimestamp                      );  // date -> Timestamp
            // Date to TimestampWithTimezone uses DateToDateTimeOffset. It is the last of the nine
            // cells assigned in the date row.
            m_Conversions[(int)DataTypeID.DateColumn][(int)DataTypeID.TimestampWithTimezoneColumn ] = new ConvertDelegate ( DateToDateTimeOffset         ); // date -> DateTimeOffset
								
            // -- Time --
            m_Conversions[(int)DataTypeID.TimeColumn] = new ConvertDelegate[43];

            // Time to ...
            m_Conversions[(int)DataTypeID.TimeColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( TimeToString                      );  // time -> char
            // Times convert to the six string kinds through TimeToString.
            m_Conversions[(int)DataTypeID.TimeColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( TimeToString                      );  // time -> varchar
            m_Conversions[(int)DataTypeID.TimeColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( TimeToString                      );  // time -> longvarchar
            m_Conversions[(int)DataTypeID.TimeColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( TimeToString                      );  // time -> wchar
            m_Conversions[(int)DataTypeID.TimeColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( TimeToString                      );  // time -> wvarchar
            m_Conversions[(int)DataTypeID.TimeColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( TimeToString                      );  // time -> wlongvarchar
            // The time diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.TimeColumn][(int)DataTypeID.TimeColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // time -> Time
            // Time reaches timestamp through TimeToTimestamp. The time row has no Date cell, just
            // as the date row has no Time cell.
            m_Conversions[(int)DataTypeID.TimeColumn][(int)DataTypeID.TimestampColumn]	 = new ConvertDelegate ( TimeToTimestamp                      );  // time -> Timestamp
            // Time to TimestampWithTimezone uses TimeToDateTimeOffset, which completes the nine
            // cells of the time row.
            m_Conversions[(int)DataTypeID.TimeColumn][(int)DataTypeID.TimestampWithTimezoneColumn ] = new ConvertDelegate ( TimeToDateTimeOffset         ); // time -> DateTimeOffset

            // -- TimeStampColumn --
            m_Conversions[(int)DataTypeID.TimestampColumn] = new ConvertDelegate[43];

            // Timestamp to ...
            m_Conversions[(int)DataTypeID.TimestampColumn][(int)DataTypeID.CharColumn  ]        = new ConvertDelegate ( TimestampToString                 );  // timestamp -> char
            // Timestamps convert to the six string kinds through TimestampToString.
            m_Conversions[(int)DataTypeID.TimestampColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( TimestampToString                 );  // timestamp -> varchar
            m_Conversions[(int)DataTypeID.TimestampColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( TimestampToString                 );  // timestamp -> longvarchar
            m_Conversions[(int)DataTypeID.TimestampColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( TimestampToString                 );  // timestamp -> wchar
            m_Conversions[(int)DataTypeID.TimestampColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( TimestampToString                 );  // timestamp -> wvarchar
            m_Conversions[(int)DataTypeID.TimestampColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( TimestampToString                 );  // timestamp -> wlongvarchar
            // Apart from the string rows, only timestamp and TimestampWithTimezone reach both date
            // and time. Timestamp uses TimestampToDate and, on the next cell, TimestampToTime.
            m_Conversions[(int)DataTypeID.TimestampColumn][(int)DataTypeID.DateColumn]	 = new ConvertDelegate ( TimestampToDate                 );  // timestamp -> date
            m_Conversions[(int)DataTypeID.TimestampColumn][(int)DataTypeID.TimeColumn]	 = new ConvertDelegate ( TimestampToTime                 );  // timestamp -> Time
            // The timestamp diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.TimestampColumn][(int)DataTypeID.TimestampColumn]	 = new ConvertDelegate ( IdenticalConversion                 );  // timestamp -> Timestamp
            // Timestamp to TimestampWithTimezone uses TimestampToDateTimeOffset. The timestamp row
            // has ten assigned cells.
            m_Conversions[(int)DataTypeID.TimestampColumn][(int)DataTypeID.TimestampWithTimezoneColumn ] = new ConvertDelegate ( TimestampToDateTimeOffset         ); // timestamp -> DateTimeOffset
												
            // -- IntervalYear --
            m_Conversions[(int)DataTypeID.IntervalYearColumn] = new ConvertDelegate[43];

            // Interval year to ...
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.Int8Column]          = new ConvertDelegate ( YearIntervalToSInt8                    );  // interval year -> int8
            // Year intervals convert to the eight integer widths through YearIntervalToX methods.
            // The interval rows have no bool, float, double or currency cells, so those pairs read
            // as null.
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( YearIntervalToUInt8                     );  // interval year -> uint8
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.Int16Column]          = new ConvertDelegate ( YearIntervalToSInt16                    );  // interval year -> signed 16
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.UInt16Column]         = new ConvertDelegate ( YearIntervalToUInt16                    );  // interval year -> unsigned 16
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.Int32Column ]         = new ConvertDelegate ( YearIntervalToSInt32                    );  // interval year -> signed 32
            // Year interval to unsigned 32 is YearIntervalToUInt32.
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.UInt32Column]         = new ConvertDelegate ( YearIntervalToUInt32                    );  // interval year -> unsigned 32
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.Int64Column ]         = new ConvertDelegate ( YearIntervalToSInt64                    );  // interval year -> signed 64
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.UInt64Column]         = new ConvertDelegate ( YearIntervalToUInt64                    );  // interval year -> unsigned 64
            // Both decimal targets share YearIntervalToDecimal.
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.NumericColumn]         = new ConvertDelegate ( YearIntervalToDecimal             );  // interval year -> decimal
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.DecimalColumn]         = new ConvertDelegate ( YearIntervalToDecimal             );  // interval year -> decimal
            // The six string targets share YearIntervalToString.
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.CharColumn]         = new ConvertDelegate ( YearIntervalToString              );  // interval year -> char
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( YearIntervalToString              );  // interval year -> varchar
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( YearIntervalToString              );  // interval year -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( YearIntervalToString              );  // interval year -> wchar
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( YearIntervalToString              );  // interval year -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( YearIntervalToString              );  // interval year -> wlongvarchar
            // The year interval diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.IntervalYearColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval year -> interval year
            // Year to month uses the dedicated YearIntervalToMonthInterval. The year row has no
            // day-time cell, and no day-time row has a year or month cell, so the year-month
            // family and the day-time family never convert into each other here.
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.IntervalMonthColumn]         = new ConvertDelegate ( YearIntervalToMonthInterval             );  // interval year -> interval month
            // Year to year-to-month is IdenticalConversion. Throughout the interval rows, a cell
            // holds IdenticalConversion exactly where source and target start at the same field
            // and the target ends at the same field or a finer one. Year-to-month starts at year,
            // and it ends at month, which is finer.
            m_Conversions[(int)DataTypeID.IntervalYearColumn][(int)DataTypeID.IntervalYearMonthColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval year -> interval ym
												
            // -- IntervalMonth --
            m_Conversions[(int)DataTypeID.IntervalMonthColumn] = new ConvertDelegate[43];

                // Interval month to ...
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.Int8Column]          = new ConvertDelegate ( MonthIntervalToSInt8                    );  // interval month -> int8
            // Month intervals convert to the eight integer widths through MonthIntervalToX
            // methods.
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( MonthIntervalToUInt8                     );  // interval month -> uint8
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.Int16Column]          = new ConvertDelegate ( MonthIntervalToSInt16                    );  // interval month -> signed 16
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.UInt16Column]         = new ConvertDelegate ( MonthIntervalToUInt16                    );  // interval month -> unsigned 16
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.Int32Column ]         = new ConvertDelegate ( MonthIntervalToSInt32                    );  // interval month -> signed 32
            // Month interval to unsigned 32 is MonthIntervalToUInt32.
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.UInt32Column]         = new ConvertDelegate ( MonthIntervalToUInt32                    );  // interval month -> unsigned 32
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.Int64Column ]         = new ConvertDelegate ( MonthIntervalToSInt64                    );  // interval month -> signed 64
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.UInt64Column]         = new ConvertDelegate ( MonthIntervalToUInt64                    );  // interval month -> unsigned 64
            // Both decimal targets share MonthIntervalToDecimal.
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.NumericColumn]         = new ConvertDelegate ( MonthIntervalToDecimal             );  // interval month -> decimal
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.DecimalColumn]         = new ConvertDelegate ( MonthIntervalToDecimal             );  // interval month -> decimal
            // The six string targets share MonthIntervalToString.
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.CharColumn]         = new ConvertDelegate ( MonthIntervalToString              );  // interval month -> char
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( MonthIntervalToString              );  // interval month -> varchar
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( MonthIntervalToString              );  // interval month -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( MonthIntervalToString              );  // interval month -> wchar
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( MonthIntervalToString              );  // interval month -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( MonthIntervalToString              );  // interval month -> wlongvarchar
            // Month to year uses MonthIntervalToYearInterval, the coarser-field direction of the
            // year-to-month cell above.
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.IntervalYearColumn]         = new ConvertDelegate ( MonthIntervalToYearInterval             );  // interval month -> interval year
            // The month interval diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.IntervalMonthColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval month -> interval month
            // Month to year-to-month needs its own method because year-to-month starts at year,
            // not month. Compare year to year-to-month, which is IdenticalConversion.
            m_Conversions[(int)DataTypeID.IntervalMonthColumn][(int)DataTypeID.IntervalYearMonthColumn]       = new ConvertDelegate ( MonthIntervalToYearToMonthInterval             );  // interval month -> interval ym
												
            // -- IntervalDay --
            m_Conversions[(int)DataTypeID.IntervalDayColumn] = new ConvertDelegate[43];

                // Interval day to...
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.Int8Column]          = new ConvertDelegate ( DayIntervalToSInt8                    );  // interval day -> int8
            // Day intervals convert to the eight integer widths through DayIntervalToX methods.
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( DayIntervalToUInt8                    );  // interval day -> uint8
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.Int16Column]          = new ConvertDelegate ( DayIntervalToSInt16                    );  // interval day -> signed 16
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.UInt16Column]         = new ConvertDelegate ( DayIntervalToUInt16                    );  // interval day -> unsigned 16
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.Int32Column ]         = new ConvertDelegate ( DayIntervalToSInt32                    );  // interval day -> signed 32
            // Day interval to unsigned 32 is DayIntervalToUInt32.
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.UInt32Column]         = new ConvertDelegate ( DayIntervalToUInt32                    );  // interval day -> unsigned 32
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.Int64Column ]         = new ConvertDelegate ( DayIntervalToSInt64                    );  // interval day -> signed 64
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.UInt64Column]         = new ConvertDelegate ( DayIntervalToUInt64                    );  // interval day -> unsigned 64
            // Both decimal targets share DayIntervalToDecimal.
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.NumericColumn]         = new ConvertDelegate ( DayIntervalToDecimal             );  // interval day -> decimal
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.DecimalColumn]         = new ConvertDelegate ( DayIntervalToDecimal             );  // interval day -> decimal
            // The six string targets share DayIntervalToString.
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.CharColumn]         = new ConvertDelegate ( DayIntervalToString              );  // interval day -> char
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( DayIntervalToString              );  // interval day -> varchar
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( DayIntervalToString              );  // interval day -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( DayIntervalToString              );  // interval day -> wchar
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( DayIntervalToString              );  // interval day -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( DayIntervalToString              );  // interval day -> wlongvarchar
            // The day interval diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.IntervalDayColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval day -> interval day
            // Day to hour, minute and second each have a dedicated method, because each target is
            // a single field finer than day.
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( DayIntervalToHourInterval             );  // interval day -> interval hour
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.IntervalMinuteColumn]         = new ConvertDelegate ( DayIntervalToMinuteInterval             );  // interval day -> interval min
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.IntervalSecondColumn]         = new ConvertDelegate ( DayIntervalToSecondInterval             );  // interval day -> interval sec
            // Day to day-hour, day-minute and day-second are all IdenticalConversion. Each target
            // starts at day, the only field a day interval has.
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.IntervalDayHourColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval day -> interval dh
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.IntervalDayMinuteColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval day -> interval dn
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.IntervalDaySecondColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval day -> interval ds
            // Day to hour-minute reuses DayIntervalToHourInterval, the delegate of the plain hour
            // target. The target starts at hour, and a day source has nothing finer to supply, so
            // the cell gets the conversion to the target's leading field. The hour-second cell
            // that follows holds the same delegate.
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.IntervalHourMinuteColumn]         = new ConvertDelegate ( DayIntervalToHourInterval             );  // interval day -> interval hn
            // Day to hour-second also takes DayIntervalToHourInterval.
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.IntervalHourSecondColumn]         = new ConvertDelegate ( DayIntervalToHourInterval             );  // interval day -> interval hs
            // Day to minute-second reuses DayIntervalToMinuteInterval, the plain minute delegate,
            // because minute-second starts at minute.
            m_Conversions[(int)DataTypeID.IntervalDayColumn][(int)DataTypeID.IntervalMinuteSecondColumn]         = new ConvertDelegate ( DayIntervalToMinuteInterval             );  // interval day -> interval ns
												
            // -- IntervalHour --
            m_Conversions[(int)DataTypeID.IntervalHourColumn] = new ConvertDelegate[43];

                // Interval hour to...
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.Int8Column]          = new ConvertDelegate ( HourIntervalToSInt8                    );  // interval hour -> int8
            // Hour intervals convert to the eight integer widths through HourIntervalToX methods.
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( HourIntervalToUInt8                    );  // interval hour -> uint8
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.Int16Column]          = new ConvertDelegate ( HourIntervalToSInt16                    );  // interval hour -> signed 16
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.UInt16Column]         = new ConvertDelegate ( HourIntervalToUInt16                    );  // interval hour -> unsigned 16
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.Int32Column ]         = new ConvertDelegate ( HourIntervalToSInt32                    );  // interval hour -> signed 32
            // Hour interval to unsigned 32 is HourIntervalToUInt32.
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.UInt32Column]         = new ConvertDelegate ( HourIntervalToUInt32                    );  // interval hour -> unsigned 32
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.Int64Column ]         = new ConvertDelegate ( HourIntervalToSInt64                    );  // interval hour -> signed 64
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.UInt64Column]         = new ConvertDelegate ( HourIntervalToUInt64                    );  // interval hour -> unsigned 64
            // Both decimal targets share HourIntervalToDecimal.
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.NumericColumn]         = new ConvertDelegate ( HourIntervalToDecimal             );  // interval hour -> decimal
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.DecimalColumn]         = new ConvertDelegate ( HourIntervalToDecimal             );  // interval hour -> decimal
            // The six string targets share HourIntervalToString.
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.CharColumn]         = new ConvertDelegate ( HourIntervalToString              );  // interval hour -> char
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( HourIntervalToString              );  // interval hour -> varchar
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.LongVarCharColumn ]	 = new ConvertDelegate ( HourIntervalToString              );  // interval hour -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.WCharColumn ]	 = new ConvertDelegate ( HourIntervalToString              );  // interval hour -> wchar
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.WVarCharColumn ]	 = new ConvertDelegate ( HourIntervalToString              );  // interval hour -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.WLongVarCharColumn ]	 = new ConvertDelegate ( HourIntervalToString              );  // interval hour -> wlongvarchar
            // Hour to day goes to a coarser field through HourIntervalToDayInterval.
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.IntervalDayColumn]         = new ConvertDelegate ( HourIntervalToDayInterval             );  // interval hour -> interval day
            // The hour interval diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval hour -> interval hour
            // Hour to minute and hour to second each have a dedicated method.
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.IntervalMinuteColumn]         = new ConvertDelegate ( HourIntervalToMinuteInterval             );  // interval hour -> interval min
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.IntervalSecondColumn]         = new ConvertDelegate ( HourIntervalToSecondInterval             );  // interval hour -> interval sec
            // Hour to day-hour uses HourIntervalToDayToHourInterval, and the next two cells,
            // day-minute and day-second, reuse it. Each of those targets starts at day, and an
            // hour source has no field past hour, so all three get the day-to-hour conversion.
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.IntervalDayHourColumn]         = new ConvertDelegate ( HourIntervalToDayToHourInterval             );  // interval hour -> interval dh
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.IntervalDayMinuteColumn]         = new ConvertDelegate ( HourIntervalToDayToHourInterval             );  // interval hour -> interval dn
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.IntervalDaySecondColumn]         = new ConvertDelegate ( HourIntervalToDayToHourInterval             );  // interval hour -> interval ds
            // Hour to hour-minute and hour to hour-second are IdenticalConversion, since both
            // targets start at hour, the source's own field.
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.IntervalHourMinuteColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval hour -> interval hn
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.IntervalHourSecondColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval hour -> interval hs
            // Hour to minute-second reuses HourIntervalToMinuteInterval, the plain minute
            // delegate, because minute-second starts at minute.
            m_Conversions[(int)DataTypeID.IntervalHourColumn][(int)DataTypeID.IntervalMinuteSecondColumn]         = new ConvertDelegate ( HourIntervalToMinuteInterval             );  // interval hour -> interval ns
												
            // -- IntervalMinute --
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn] = new ConvertDelegate[43];

                // Interval minute to...
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.Int8Column]          = new ConvertDelegate ( MinuteIntervalToSInt8                    );  // interval min -> int8
            // Minute intervals convert to the eight integer widths through MinuteIntervalToX
            // methods.
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( MinuteIntervalToUInt8                    );  // interval min -> uint8
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.Int16Column]          = new ConvertDelegate ( MinuteIntervalToSInt16                    );  // interval min -> signed 16
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.UInt16Column]         = new ConvertDelegate ( MinuteIntervalToUInt16                    );  // interval min -> unsigned 16
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.Int32Column ]         = new ConvertDelegate ( MinuteIntervalToSInt32                    );  // interval min -> signed 32
            // Minute interval to unsigned 32 is MinuteIntervalToUInt32.
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.UInt32Column]         = new ConvertDelegate ( MinuteIntervalToUInt32                    );  // interval min -> unsigned 32
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.Int64Column ]         = new ConvertDelegate ( MinuteIntervalToSInt64                    );  // interval min -> signed 64
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.UInt64Column]         = new ConvertDelegate ( MinuteIntervalToUInt64                    );  // interval min -> unsigned 64
            // Both decimal targets share MinuteIntervalToDecimal.
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.NumericColumn]         = new ConvertDelegate ( MinuteIntervalToDecimal             );  // interval min -> decimal
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.DecimalColumn]         = new ConvertDelegate ( MinuteIntervalToDecimal             );  // interval min -> decimal
            // The six string targets share MinuteIntervalToString.
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.CharColumn]         = new ConvertDelegate ( MinuteIntervalToString              );  // interval min -> char
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( MinuteIntervalToString              );  // interval min -> varchar
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.LongVarCharColumn ]	 = new ConvertDelegate ( MinuteIntervalToString              );  // interval min -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.WCharColumn ]	 = new ConvertDelegate ( MinuteIntervalToString              );  // interval min -> wchar
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.WVarCharColumn ]	 = new ConvertDelegate ( MinuteIntervalToString              );  // interval min -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.WLongVarCharColumn ]	 = new ConvertDelegate ( MinuteIntervalToString              );  // interval min -> wlongvarchar
            // Minute to day and minute to hour go to coarser fields through dedicated methods.
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.IntervalDayColumn]         = new ConvertDelegate ( MinuteIntervalToDayInterval             );  // interval min -> interval day
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( MinuteIntervalToHourInterval             );  // interval min -> interval hour
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.IntervalMinuteColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval min -> interval min
            // Minute to second is MinuteIntervalToSecondInterval.
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.IntervalSecondColumn]         = new ConvertDelegate ( MinuteIntervalToSecondInterval             );  // interval min -> interval sec
            // Minute to day-hour has its own MinuteIntervalToDayToHourInterval, because that
            // target ends at hour, which is coarser than minute. Day-minute and day-second below
            // share MinuteIntervalToDayToMinuteInterval, because each reaches at least as far as
            // minute.
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.IntervalDayHourColumn]         = new ConvertDelegate ( MinuteIntervalToDayToHourInterval             );  // interval min -> interval dh
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.IntervalDayMinuteColumn]         = new ConvertDelegate ( MinuteIntervalToDayToMinuteInterval             );  // interval min -> interval dn
            // Minute to day-second takes the day-to-minute delegate, since a minute source
            // supplies nothing finer than minute.
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.IntervalDaySecondColumn]         = new ConvertDelegate ( MinuteIntervalToDayToMinuteInterval             );  // interval min -> interval ds
            // Hour-minute and hour-second share MinuteIntervalToHourToMinuteInterval. Both start
            // at hour, and the source's finest field is minute, so the hour-second cell is served
            // by the hour-to-minute conversion.
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.IntervalHourMinuteColumn]         = new ConvertDelegate ( MinuteIntervalToHourToMinuteInterval             );  // interval min -> interval hn
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.IntervalHourSecondColumn]         = new ConvertDelegate ( MinuteIntervalToHourToMinuteInterval             );  // interval min -> interval hs
            // Minute to minute-second is IdenticalConversion, since both start at minute.
            m_Conversions[(int)DataTypeID.IntervalMinuteColumn][(int)DataTypeID.IntervalMinuteSecondColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval min -> interval ns
												
            // -- IntervalSecond --
            m_Conversions[(int)DataTypeID.IntervalSecondColumn] = new ConvertDelegate[43];

                // Interval second to...
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.Int8Column]          = new ConvertDelegate ( SecondIntervalToSInt8                    );  // interval second -> int8
            // Second is the finest interval field, so no target extends past it and the second row
            // never reuses another target's delegate. Every interval target other than second
            // itself has its own SecondIntervalToX method.
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.UInt8Column ]         = new ConvertDelegate ( SecondIntervalToUInt8                    );  // interval second -> uint8
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.Int16Column]          = new ConvertDelegate ( SecondIntervalToSInt16                    );  // interval second -> signed 16
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.UInt16Column]         = new ConvertDelegate ( SecondIntervalToUInt16                    );  // interval second -> unsigned 16
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.Int32Column ]         = new ConvertDelegate ( SecondIntervalToSInt32                    );  // interval second -> signed 32
            // Second interval to unsigned 32 is SecondIntervalToUInt32.
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.UInt32Column]         = new ConvertDelegate ( SecondIntervalToUInt32                    );  // interval second -> unsigned 32
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.Int64Column ]         = new ConvertDelegate ( SecondIntervalToSInt64                    );  // interval second -> signed 64
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.UInt64Column]         = new ConvertDelegate ( SecondIntervalToUInt64                    );  // interval second -> unsigned 64
            // Both decimal targets share SecondIntervalToDecimal.
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.NumericColumn]         = new ConvertDelegate ( SecondIntervalToDecimal             );  // interval second -> decimal
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.DecimalColumn]         = new ConvertDelegate ( SecondIntervalToDecimal             );  // interval second -> decimal
            // The six string targets share SecondIntervalToString.
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.CharColumn]         = new ConvertDelegate ( SecondIntervalToString              );  // interval second -> char
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.VarCharColumn]	 = new ConvertDelegate ( SecondIntervalToString              );  // interval second -> varchar
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.LongVarCharColumn]	 = new ConvertDelegate ( SecondIntervalToString              );  // interval second -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.WCharColumn]	 = new ConvertDelegate ( SecondIntervalToString              );  // interval second -> wchar
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.WVarCharColumn]	 = new ConvertDelegate ( SecondIntervalToString              );  // interval second -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.WLongVarCharColumn]	 = new ConvertDelegate ( SecondIntervalToString              );  // interval second -> wlongvarchar
            // Second to day is SecondIntervalToDayInterval, which covers the widest gap between
            // fields among the single-field interval conversions.
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.IntervalDayColumn]         = new ConvertDelegate ( SecondIntervalToDayInterval             );  // interval second -> interval day
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( SecondIntervalToHourInterval             );  // interval second -> interval hour
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.IntervalMinuteColumn]         = new ConvertDelegate ( SecondIntervalToMinuteInterval             );  // interval second -> interval min
            // The second interval diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.IntervalSecondColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval second -> interval sec
            // Second to day-hour is SecondIntervalToDayToHourInterval. Each of the six compound
            // day-time targets in this row has its own method.
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.IntervalDayHourColumn]         = new ConvertDelegate ( SecondIntervalToDayToHourInterval             );  // interval second -> interval dh
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.IntervalDayMinuteColumn]         = new ConvertDelegate ( SecondIntervalToDayToMinuteInterval             );  // interval second -> interval dn
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.IntervalDaySecondColumn]         = new ConvertDelegate ( SecondIntervalToDayToSecondInterval             );  // interval second -> interval ds
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.IntervalHourMinuteColumn]         = new ConvertDelegate ( SecondIntervalToHourToMinuteInterval             );  // interval second -> interval hn
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.IntervalHourSecondColumn]         = new ConvertDelegate ( SecondIntervalToHourToSecondInterval             );  // interval second -> interval hs
            // Second to minute-second is SecondIntervalToMinuteToSecondInterval, not
            // IdenticalConversion, because the target starts at minute rather than second.
            m_Conversions[(int)DataTypeID.IntervalSecondColumn][(int)DataTypeID.IntervalMinuteSecondColumn]         = new ConvertDelegate ( SecondIntervalToMinuteToSecondInterval             );  // interval second -> interval ns
												
            // -- IntervalYM --
            m_Conversions[(int)DataTypeID.IntervalYearMonthColumn] = new ConvertDelegate[43];

                // Interval YM to ...
            m_Conversions[(int)DataTypeID.IntervalYearMonthColumn][(int)DataTypeID.CharColumn]            = new ConvertDelegate ( YearToMonthIntervalToString              );  // interval YM -> char
            // A year-to-month interval converts only to the six string kinds and to the year,
            // month and year-to-month intervals. No integer, decimal or day-time target has a
            // cell, so compound intervals cannot become numbers through this table.
            m_Conversions[(int)DataTypeID.IntervalYearMonthColumn][(int)DataTypeID.VarCharColumn]	 	= new ConvertDelegate ( YearToMonthIntervalToString              );  // interval YM -> varchar
            m_Conversions[(int)DataTypeID.IntervalYearMonthColumn][(int)DataTypeID.LongVarCharColumn ]	 	= new ConvertDelegate ( YearToMonthIntervalToString              );  // interval YM -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalYearMonthColumn][(int)DataTypeID.WCharColumn ]		= new ConvertDelegate ( YearToMonthIntervalToString              );  // interval YM -> wchar
            m_Conversions[(int)DataTypeID.IntervalYearMonthColumn][(int)DataTypeID.WVarCharColumn ]		= new ConvertDelegate ( YearToMonthIntervalToString              );  // interval YM -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalYearMonthColumn][(int)DataTypeID.WLongVarCharColumn ]		= new ConvertDelegate ( YearToMonthIntervalToString              );  // interval YM -> wlongvarchar
            // Year-to-month to year goes through YearToMonthIntervalToYearInterval.
            m_Conversions[(int)DataTypeID.IntervalYearMonthColumn][(int)DataTypeID.IntervalYearColumn]         = new ConvertDelegate ( YearToMonthIntervalToYearInterval             );  // interval YM -> interval year
            // Year-to-month to month goes through YearToMonthIntervalToMonthInterval.
            m_Conversions[(int)DataTypeID.IntervalYearMonthColumn][(int)DataTypeID.IntervalMonthColumn]         = new ConvertDelegate ( YearToMonthIntervalToMonthInterval             );  // interval YM -> interval month
            // The year-to-month diagonal is IdenticalConversion. The row has nine assigned cells.
            m_Conversions[(int)DataTypeID.IntervalYearMonthColumn][(int)DataTypeID.IntervalYearMonthColumn]     = new ConvertDelegate ( IdenticalConversion             );  // interval YM -> interval ym
												
            // -- IntervalDH --
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn] = new ConvertDelegate[43];

                // Interval DH to...
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.CharColumn]            = new ConvertDelegate ( DayToHourIntervalToString              );  // interval DH -> char
            // Day-hour converts to the string kinds and to every day-time interval, single or
            // compound, but to no number. There is no direct cell for getting a numeric result
            // from a compound interval.
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.VarCharColumn]	 		= new ConvertDelegate ( DayToHourIntervalToString              );  // interval DH -> varchar
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.LongVarCharColumn ]	 		= new ConvertDelegate ( DayToHourIntervalToString              );  // interval DH -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.WCharColumn ]		= new ConvertDelegate ( DayToHourIntervalToString              );  // interval DH -> wchar
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.WVarCharColumn ]		= new ConvertDelegate ( DayToHourIntervalToString              );  // interval DH -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.WLongVarCharColumn ]		= new ConvertDelegate ( DayToHourIntervalToString              );  // interval DH -> wlongvarchar
            // Each single-field target has a dedicated DayToHourIntervalToX method, from day down
            // to second.
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.IntervalDayColumn]         = new ConvertDelegate ( DayToHourIntervalToDayInterval             );  // interval DH -> interval day
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( DayToHourIntervalToHourInterval             );  // interval DH -> interval hour
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.IntervalMinuteColumn]         = new ConvertDelegate ( DayToHourIntervalToMinuteInterval             );  // interval DH -> interval min
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.IntervalSecondColumn]         = new ConvertDelegate ( DayToHourIntervalToSecondInterval             );  // interval DH -> interval sec
            // The day-hour diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.IntervalDayHourColumn]     = new ConvertDelegate ( IdenticalConversion             );  // interval DH -> interval dh
            // Day-hour to day-minute and day-hour to day-second are IdenticalConversion: the
            // leading field is the same, and each target reaches at least as fine a field.
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.IntervalDayMinuteColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval DH -> interval dn
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.IntervalDaySecondColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval DH -> interval ds
            // Hour-minute and hour-second both reuse DayToHourIntervalToHourInterval, the plain
            // hour delegate, since each target starts at hour and a day-hour source has nothing
            // finer than hour. For example, source IntervalDayHourColumn with target
            // IntervalHourSecondColumn resolves to that same delegate.
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.IntervalHourMinuteColumn]         = new ConvertDelegate ( DayToHourIntervalToHourInterval             );  // interval DH -> interval hn
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.IntervalHourSecondColumn]         = new ConvertDelegate ( DayToHourIntervalToHourInterval             );  // interval DH -> interval hs
            // Day-hour to minute-second reuses DayToHourIntervalToMinuteInterval, the plain minute
            // delegate.
            m_Conversions[(int)DataTypeID.IntervalDayHourColumn][(int)DataTypeID.IntervalMinuteSecondColumn]         = new ConvertDelegate ( DayToHourIntervalToMinuteInterval             );  // interval DH -> interval ns
												
            // -- IntervalDN --
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn] = new ConvertDelegate[43];

                // Interval DN to...
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.CharColumn]            = new ConvertDelegate ( DayToMinuteIntervalToString              );  // interval DN -> char
            // Day-minute converts to the string kinds and to the day-time intervals only, with no
            // numeric targets.
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.VarCharColumn]	 		= new ConvertDelegate ( DayToMinuteIntervalToString              );  // interval DN -> varchar
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.LongVarCharColumn ]	 		= new ConvertDelegate ( DayToMinuteIntervalToString              );  // interval DN -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.WCharColumn ]		= new ConvertDelegate ( DayToMinuteIntervalToString              );  // interval DN -> wchar
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.WVarCharColumn ]		= new ConvertDelegate ( DayToMinuteIntervalToString              );  // interval DN -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.WLongVarCharColumn ]		= new ConvertDelegate ( DayToMinuteIntervalToString              );  // interval DN -> wlongvarchar
            // Day-minute to day, hour, minute and second each have a dedicated method.
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.IntervalDayColumn]         = new ConvertDelegate ( DayToMinuteIntervalToDayInterval             );  // interval DN -> interval day
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( DayToMinuteIntervalToHourInterval             );  // interval DN -> interval hour
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.IntervalMinuteColumn]         = new ConvertDelegate ( DayToMinuteIntervalToMinuteInterval             );  // interval DN -> interval min
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.IntervalSecondColumn]         = new ConvertDelegate ( DayToMinuteIntervalToSecondInterval             );  // interval DN -> interval sec
            // Day-minute to day-hour has its own method, because that target ends at hour, which
            // is coarser than the source's minute.
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.IntervalDayHourColumn]     = new ConvertDelegate ( DayToMinuteIntervalToDayToHourInterval             );  // interval DN -> interval dh
            // The day-minute diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.IntervalDayMinuteColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval DN -> interval dn
            // Day-minute to day-second is IdenticalConversion, because both start at day and the
            // target ends at a finer field.
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.IntervalDaySecondColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval DN -> interval ds
            // Hour-minute and hour-second share DayToMinuteIntervalToHourToMinuteInterval, because
            // the source's finest field is minute.
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.IntervalHourMinuteColumn]         = new ConvertDelegate ( DayToMinuteIntervalToHourToMinuteInterval             );  // interval DN -> interval hn
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.IntervalHourSecondColumn]         = new ConvertDelegate ( DayToMinuteIntervalToHourToMinuteInterval             );  // interval DN -> interval hs
            // Day-minute to minute-second reuses DayToMinuteIntervalToMinuteInterval, the delegate
            // for the plain minute target.
            m_Conversions[(int)DataTypeID.IntervalDayMinuteColumn][(int)DataTypeID.IntervalMinuteSecondColumn]         = new ConvertDelegate ( DayToMinuteIntervalToMinuteInterval             );  // interval DN -> interval ns
												
            // -- IntervalDS --
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn] = new ConvertDelegate[43];

                // Interval DS to...
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.CharColumn]        = new ConvertDelegate ( DayToSecondIntervalToString              );  // interval DS -> char
            // Day-second holds every field from day to second, so each interval target other than
            // itself has its own DayToSecondIntervalToX method and none is shared.
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.VarCharColumn]	 		= new ConvertDelegate ( DayToSecondIntervalToString              );  // interval DS -> varchar
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.LongVarCharColumn ]	 		= new ConvertDelegate ( DayToSecondIntervalToString              );  // interval DS -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.WCharColumn ]		= new ConvertDelegate ( DayToSecondIntervalToString              );  // interval DS -> wchar
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.WVarCharColumn ]		= new ConvertDelegate ( DayToSecondIntervalToString              );  // interval DS -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.WLongVarCharColumn ]		= new ConvertDelegate ( DayToSecondIntervalToString              );  // interval DS -> wlongvarchar
            // Day-second to day is DayToSecondIntervalToDayInterval.
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.IntervalDayColumn]         = new ConvertDelegate ( DayToSecondIntervalToDayInterval             );  // interval DS -> interval day
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( DayToSecondIntervalToHourInterval             );  // interval DS -> interval hour
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.IntervalMinuteColumn]         = new ConvertDelegate ( DayToSecondIntervalToMinuteInterval             );  // interval DS -> interval min
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.IntervalSecondColumn]         = new ConvertDelegate ( DayToSecondIntervalToSecondInterval             );  // interval DS -> interval sec
            // Day-second to day-hour is DayToSecondIntervalToDayToHourInterval, a narrowing of the
            // field range that has its own method.
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.IntervalDayHourColumn]     = new ConvertDelegate ( DayToSecondIntervalToDayToHourInterval             );  // interval DS -> interval dh
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.IntervalDayMinuteColumn]         = new ConvertDelegate ( DayToSecondIntervalToDayToMinuteInterval             );  // interval DS -> interval dn
            // The day-second diagonal is IdenticalConversion, the only IdenticalConversion cell in
            // this row.
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.IntervalDaySecondColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval DS -> interval ds
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.IntervalHourMinuteColumn]         = new ConvertDelegate ( DayToSecondIntervalToHourToMinuteInterval             );  // interval DS -> interval hn
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.IntervalHourSecondColumn]         = new ConvertDelegate ( DayToSecondIntervalToHourToSecondInterval             );  // interval DS -> interval hs
            // Day-second to minute-second is DayToSecondIntervalToMinuteToSecondInterval.
            m_Conversions[(int)DataTypeID.IntervalDaySecondColumn][(int)DataTypeID.IntervalMinuteSecondColumn]        = new ConvertDelegate ( DayToSecondIntervalToMinuteToSecondInterval             );  // interval DS -> interval ns
												
            // -- IntervalHN --
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn] = new ConvertDelegate[43];

                // Interval HN to...
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.CharColumn]        = new ConvertDelegate ( HourToMinuteIntervalToString              );  // interval HN -> char
            // Hour-minute has no day field, yet it converts to day and to each compound kind that
            // starts at day. It reaches the string kinds and the day-time intervals but no
            // numbers.
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.VarCharColumn]	 		= new ConvertDelegate ( HourToMinuteIntervalToString              );  // interval HN -> varchar
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.LongVarCharColumn ]	 		= new ConvertDelegate ( HourToMinuteIntervalToString              );  // interval HN -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.WCharColumn ]		= new ConvertDelegate ( HourToMinuteIntervalToString              );  // interval HN -> wchar
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.WVarCharColumn ]		= new ConvertDelegate ( HourToMinuteIntervalToString              );  // interval HN -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.WLongVarCharColumn ]		= new ConvertDelegate ( HourToMinuteIntervalToString              );  // interval HN -> wlongvarchar
            // Hour-minute to day goes to a coarser field through
            // HourToMinuteIntervalToDayInterval.
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.IntervalDayColumn]         = new ConvertDelegate ( HourToMinuteIntervalToDayInterval             );  // interval HN -> interval day
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( HourToMinuteIntervalToHourInterval             );  // interval HN -> interval hour
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.IntervalMinuteColumn]         = new ConvertDelegate ( HourToMinuteIntervalToMinuteInterval             );  // interval HN -> interval min
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.IntervalSecondColumn]         = new ConvertDelegate ( HourToMinuteIntervalToSecondInterval             );  // interval HN -> interval sec
            // Hour-minute to day-hour has a dedicated method, because that target ends at hour.
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.IntervalDayHourColumn]     = new ConvertDelegate ( HourToMinuteIntervalToDayToHourInterval             );  // interval HN -> interval dh
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.IntervalDayMinuteColumn]         = new ConvertDelegate ( HourToMinuteIntervalToDayToMinuteInterval             );  // interval HN -> interval dn
            // Hour-minute to day-second reuses HourToMinuteIntervalToDayToMinuteInterval, the
            // day-minute delegate on the previous cell, because the source's finest field is
            // minute.
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.IntervalDaySecondColumn]         = new ConvertDelegate ( HourToMinuteIntervalToDayToMinuteInterval             );  // interval HN -> interval ds
            // The hour-minute diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.IntervalHourMinuteColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval HN -> interval hn
            // Hour-minute to hour-second is IdenticalConversion, because both start at hour and
            // the target ends finer.
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.IntervalHourSecondColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval HN -> interval hs
            // Hour-minute to minute-second reuses HourToMinuteIntervalToMinuteInterval, the plain
            // minute delegate.
            m_Conversions[(int)DataTypeID.IntervalHourMinuteColumn][(int)DataTypeID.IntervalMinuteSecondColumn]         = new ConvertDelegate ( HourToMinuteIntervalToMinuteInterval             );  // interval HN -> interval ns
												
            // -- IntervalHS --
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn] = new ConvertDelegate[43];

                // Interval HS to...
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.CharColumn]        = new ConvertDelegate ( HourToSecondIntervalToString              );  // interval HS -> char
            // Hour-second runs down to second, the finest field, so every interval target besides
            // itself has a dedicated HourToSecondIntervalToX method.
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.VarCharColumn]	 		= new ConvertDelegate ( HourToSecondIntervalToString              );  // interval HS -> varchar
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.LongVarCharColumn ]	 		= new ConvertDelegate ( HourToSecondIntervalToString              );  // interval HS -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.WCharColumn ]		= new ConvertDelegate ( HourToSecondIntervalToString              );  // interval HS -> wchar
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.WVarCharColumn ]		= new ConvertDelegate ( HourToSecondIntervalToString              );  // interval HS -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.WLongVarCharColumn ]		= new ConvertDelegate ( HourToSecondIntervalToString              );  // interval HS -> wlongvarchar
            // Hour-second to day is HourToSecondIntervalToDayInterval.
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.IntervalDayColumn]         = new ConvertDelegate ( HourToSecondIntervalToDayInterval             );  // interval HS -> interval day
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( HourToSecondIntervalToHourInterval             );  // interval HS -> interval hour
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.IntervalMinuteColumn]         = new ConvertDelegate ( HourToSecondIntervalToMinuteInterval             );  // interval HS -> interval min
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.IntervalSecondColumn]         = new ConvertDelegate ( HourToSecondIntervalToSecondInterval             );  // interval HS -> interval sec
            // Hour-second to day-hour has its own method, as do day-minute and day-second below.
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.IntervalDayHourColumn]     = new ConvertDelegate ( HourToSecondIntervalToDayToHourInterval             );  // interval HS -> interval dh
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.IntervalDayMinuteColumn]         = new ConvertDelegate ( HourToSecondIntervalToDayToMinuteInterval             );  // interval HS -> interval dn
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.IntervalDaySecondColumn]         = new ConvertDelegate ( HourToSecondIntervalToDayToSecondInterval             );  // interval HS -> interval ds
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.IntervalHourMinuteColumn]         = new ConvertDelegate ( HourToSecondIntervalToHourToMinuteInterval             );  // interval HS -> interval hn
            // The hour-second diagonal is IdenticalConversion.
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.IntervalHourSecondColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval HS -> interval hs
            // Hour-second to minute-second has a dedicated method, because the target starts at
            // minute rather than hour.
            m_Conversions[(int)DataTypeID.IntervalHourSecondColumn][(int)DataTypeID.IntervalMinuteSecondColumn]         = new ConvertDelegate ( HourToSecondIntervalToMinuteToSecondInterval             );  // interval HS -> interval ns
												
            // -- IntervalNS --
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn] = new ConvertDelegate[43];

                // Interval NS to...
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.CharColumn]        = new ConvertDelegate ( MinuteToSecondIntervalToString              );  // interval NS -> char
            // Minute-second, like the other compound kinds that end at second, has a dedicated
            // method for each interval target besides itself.
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.VarCharColumn]	 		= new ConvertDelegate ( MinuteToSecondIntervalToString              );  // interval NS -> varchar
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.LongVarCharColumn ]	 		= new ConvertDelegate ( MinuteToSecondIntervalToString              );  // interval NS -> longvarchar
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.WCharColumn ]		= new ConvertDelegate ( MinuteToSecondIntervalToString              );  // interval NS -> wchar
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.WVarCharColumn ]		= new ConvertDelegate ( MinuteToSecondIntervalToString              );  // interval NS -> wvarchar
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.WLongVarCharColumn ]		= new ConvertDelegate ( MinuteToSecondIntervalToString              );  // interval NS -> wlongvarchar
            // Minute-second to day is MinuteToSecondIntervalToDayInterval.
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.IntervalDayColumn]         = new ConvertDelegate ( MinuteToSecondIntervalToDayInterval             );  // interval NS -> interval day
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.IntervalHourColumn]         = new ConvertDelegate ( MinuteToSecondIntervalToHourInterval             );  // interval NS -> interval hour
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.IntervalMinuteColumn]         = new ConvertDelegate ( MinuteToSecondIntervalToMinuteInterval             );  // interval NS -> interval min
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.IntervalSecondColumn]         = new ConvertDelegate ( MinuteToSecondIntervalToSecondInterval             );  // interval NS -> interval sec
            // Minute-second to day-hour is MinuteToSecondIntervalToDayToHourInterval.
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.IntervalDayHourColumn]     = new ConvertDelegate ( MinuteToSecondIntervalToDayToHourInterval             );  // interval NS -> interval dh
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.IntervalDayMinuteColumn]         = new ConvertDelegate ( MinuteToSecondIntervalToDayToMinuteInterval             );  // interval NS -> interval dn
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.IntervalDaySecondColumn]         = new ConvertDelegate ( MinuteToSecondIntervalToDayToSecondInterval             );  // interval NS -> interval ds
            // Minute-second to hour-minute is MinuteToSecondIntervalToHourToMinuteInterval.
            m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.IntervalHourMinuteColumn]         = new ConvertDelegate ( MinuteToSecondIntervalToHourToMinuteInterval             );  // interval NS -> interval hn
			// Minute-second to hour-second is MinuteToSecondIntervalToHourToSecondInterval.
			m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.IntervalHourSecondColumn ]        = new ConvertDelegate ( MinuteToSecondIntervalToHourToSecondInterval             );  // interval NS -> interval hs
			// The minute-second diagonal is IdenticalConversion, and it completes the compound
			// interval rows.
			m_Conversions[(int)DataTypeID.IntervalMinuteSecondColumn][(int)DataTypeID.IntervalMinuteSecondColumn]         = new ConvertDelegate ( IdenticalConversion             );  // interval NS -> interval ns
												
            // -- TimestampWithTimezone --
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn] = new ConvertDelegate[43];

                // DateTimeOffset to ...
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn][(int)DataTypeID.CharColumn] = new ConvertDelegate(DateTimeOffsetToString); // DateTimeOffset -> char
            // A TimestampWithTimezone converts to the six string kinds through one
            // DateTimeOffsetToString, and to date, time and timestamp through dedicated methods.
            // No numeric, interval or Guid target is assigned.
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn][(int)DataTypeID.VarCharColumn] = new ConvertDelegate(DateTimeOffsetToString); // DateTimeOffset -> varchar
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn][(int)DataTypeID.LongVarCharColumn] = new ConvertDelegate(DateTimeOffsetToString); // DateTimeOffset -> longvarchar
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn][(int)DataTypeID.WCharColumn] = new ConvertDelegate(DateTimeOffsetToString); // DateTimeOffset -> wchar
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn][(int)DataTypeID.WVarCharColumn] = new ConvertDelegate(DateTimeOffsetToString); // DateTimeOffset -> wvarchar
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn][(int)DataTypeID.WLongVarCharColumn] = new ConvertDelegate(DateTimeOffsetToString); // DateTimeOffset -> wlongvarchar
            // TimestampWithTimezone to date is DateTimeOffsetToDate.
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn][(int)DataTypeID.DateColumn] = new ConvertDelegate(DateTimeOffsetToDate); // DateTimeOffset -> date
            // TimestampWithTimezone to time is DateTimeOffsetToTime.
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn][(int)DataTypeID.TimeColumn] = new ConvertDelegate(DateTimeOffsetToTime); // DateTimeOffset -> Time
            // TimestampWithTimezone to timestamp is DateTimeOffsetToTimestamp, the reverse of
            // TimestampToDateTimeOffset in the timestamp row.
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn][(int)DataTypeID.TimestampColumn] = new ConvertDelegate(DateTimeOffsetToTimestamp); // DateTimeOffset -> Timestamp
            // Each assignment in this method writes a distinct cell, so the order of rows and
            // cells does not matter. The one ordering rule is that a row's array must be created
            // before any of its cells is set.
            m_Conversions[(int)DataTypeID.TimestampWithTimezoneColumn][(int)DataTypeID.TimestampWithTimezoneColumn] = new ConvertDelegate(IdenticalConversion); // DateTimeOffset -> DateTimeOffset
        }
	}
}
