/*
 * Tests TypeUtils conversion between .NET values and the server's wire forms, with no server
 * involved. RoundTrip serializes a parameter to text and reads it back through ReadText. Other
 * tests call ReadText or ReadBinary on hand-built bytes, then check null and pushed parameters and
 * metadata derived from type ids and modifiers. The asserts show that a numeric modifier holds
 * precision in its upper 16 bits and scale in its lower bits, plus 4.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Melnolia.Data.Internal.DataEngine;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.Util;
using Xunit;
using ParameterDirection = Melnolia.Data.Internal.DotNetDSI.DataEngine.ParameterDirection;

namespace Melnolia.Data.Tests
{
	public class TypeUtilsTests
	{
		/// <summary>
		/// Serializes a value as a parameter of the server type, and reads the text back as a
		/// column of that type.
		/// </summary>
		private static object RoundTrip(int oid, int typmod, object value, out string text)
		{
			// Metadata comes from the id, the modifier and the type's own name, so serializing and
			// reading both use the same SqlType and precision.
			TypeMetadata metadata = TypeUtils.CreateTypeMetadata(oid, typmod, TypeUtils.GetTypeName(oid, typmod));
			ParameterInputValue input = new ParameterInputValue(value, new ParameterMetadata(1, ParameterDirection.Input, metadata, true));
			int size;
			List<DataChunk> chunks = TypeUtils.Serialize(input, metadata.Type, null, metadata.Precision, out size);
			// A single value fits in one chunk, whose length equals the size reported through the
			// out parameter.
			Assert.Single(chunks);
			Assert.Equal(size, chunks[0].Len);
			text = Encoding.UTF8.GetString(chunks[0].Data, 0, chunks[0].Len);
			// Offset 0 and length -1 read the whole buffer.
			return TypeUtils.ReadText(metadata.Type, oid, typmod, 0, -1, chunks[0].Data);
		}

		public static IEnumerable<object[]> TextCases()
		{
			// 2^53 + 1 cannot be held exactly by a double, so this value catches any pass through
			// floating point.
			yield return new object[] { MelnoliaTypes.INT8, -1, -9007199254740993L, "-9007199254740993" };
			yield return new object[] { MelnoliaTypes.FLOAT8, -1, 0.1, "0.1" };
			yield return new object[] { MelnoliaTypes.FLOAT8, -1, double.NegativeInfinity, "-Infinity" };
			yield return new object[] { MelnoliaTypes.BOOL, -1, true, "1" };
			yield return new object[] { MelnoliaTypes.VARCHAR, 84, "h\u00e9 'x'", "h\u00e9 'x'" };
			yield return new object[] { MelnoliaTypes.DATE, -1, new DateTime(2024, 2, 29), "2024-02-29" };
			// A modifier of -1 gives six fractional digits and 0 gives none. In the TIMESTAMPTZ
			// row, 3 gives three digits and the text keeps the -03:30 offset.
			yield return new object[] { MelnoliaTypes.TIMESTAMP, -1, new DateTime(1999, 12, 31, 23, 59, 58).AddTicks(1234560), "1999-12-31 23:59:58.123456" };
			yield return new object[] { MelnoliaTypes.TIMESTAMP, 0, new DateTime(2001, 1, 2, 3, 4, 5), "2001-01-02 03:04:05" };
			yield return new object[] { MelnoliaTypes.TIMESTAMPTZ, 3, new DateTimeOffset(2020, 5, 6, 7, 8, 9, 250, TimeSpan.FromHours(-3.5)), "2020-05-06 07:08:09.250-03:30" };
			yield return new object[] { MelnoliaTypes.TIME, -1, DateTime.MinValue.AddTicks(new TimeSpan(0, 13, 14, 15, 500).Ticks), "13:14:15.500000" };
			yield return new object[] { MelnoliaTypes.UUID, -1, new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"), "0f8fad5b-d9cb-469f-a165-70867728950e" };
			// Bytes are sent as hex after a leading \x, so 0x5c appears as "5c".
			yield return new object[] { MelnoliaTypes.VARBINARY, -1, new byte[] { 0, 0x5c, 0xff }, "\\x005cff" };
		}

		[Theory]
		[MemberData(nameof(TextCases))]
		public void TextRoundTrip(int oid, int typmod, object value, string expectedText)
		{
			string text;
			object back = RoundTrip(oid, typmod, value, out text);
			Assert.Equal(expectedText, text);
			Assert.Equal(value, back);
		}

		[Fact]
		public void NumericTravelsAsWrapperKeepingAllDigits()
		{
			string text;
			// ((12 << 16) | 3) + 4 encodes precision 12 and scale 3, so the text keeps three
			// decimals.
			object back = RoundTrip(MelnoliaTypes.NUMERIC, ((12 << 16) | 3) + 4, 123456789.125m, out text);
			Assert.Equal("123456789.125", text);
			Assert.Equal(123456789.125m, ((MelnoliaNumeric)back).NativeValue);
			string big = "-123456789012345678901234567890.5";
			// The value has 31 digits, more than decimal can hold, yet StringValue keeps them all.
			object wide = TypeUtils.ReadText(SqlType.Numeric, MelnoliaTypes.NUMERIC, -1, 0, -1, Encoding.ASCII.GetBytes(big));
			Assert.Equal(big, ((MelnoliaNumeric)wide).StringValue);
		}

		[Fact]
		public void IntervalsTextBothWays()
		{
			string text;
			DSITimeSpan span = new DSITimeSpan(3, 4, 5, 6, 7);
			span.IsNegative = true;
			Assert.Equal(span, RoundTrip(MelnoliaTypes.INTERVAL, -1, span, out text));
			// A negative span puts the sign on every field, and the fifth argument, 7, shows as
			// microseconds in the seconds field.
			Assert.Equal("-3 days -4 hours -5 mins -6.000007 secs", text);
			DSIMonthSpan months = new DSIMonthSpan(2, 11);
			Assert.Equal(months, RoundTrip(MelnoliaTypes.INTERVALYM, -1, months, out text));
			Assert.Equal("2 years 11 mons", text);

			// Server forms: a month counts 30 days; the leading field takes the larger units.
			int hourToSecond = ((1 << 10 | 1 << 11 | 1 << 12) << 16) | 2;
			object read = TypeUtils.ReadText(TypeUtils.GetSQLType(MelnoliaTypes.INTERVAL, hourToSecond), MelnoliaTypes.INTERVAL, hourToSecond, 0, -1,
				Encoding.ASCII.GetBytes("1 mon -1 days +02:03:04.5"));
			// The month counts as 30 days, less 1 day gives 29, and these fold into the hours: 29
			// * 24 + 2 = 698.
			Assert.Equal(new DSITimeSpan(29 * 24 + 2, 3, 4, 50), read);
			// "ago" negates the whole month span.
			object ago = TypeUtils.ReadText(SqlType.Interval_Year_To_Month, MelnoliaTypes.INTERVAL, (6 << 16) | 0xFFFF, 0, -1, Encoding.ASCII.GetBytes("@ 1 year 3 mons ago"));
			DSIMonthSpan expected = new DSIMonthSpan(1, 3);
			expected.IsNegative = true;
			Assert.Equal(expected, ago);
		}

		[Fact]
		public void BinaryValuesInHostOrder()
		{
			Assert.Equal(-5L, TypeUtils.ReadBinary(SqlType.BigInt, MelnoliaTypes.INT8, -1, 0, -1, BitConverter.GetBytes(-5L)));
			// Four bytes from an int still read as a BigInt.
			Assert.Equal(7L, TypeUtils.ReadBinary(SqlType.BigInt, MelnoliaTypes.INT8, -1, 0, -1, BitConverter.GetBytes(7)));
			Assert.Equal(2.5, TypeUtils.ReadBinary(SqlType.Double, MelnoliaTypes.FLOAT8, -1, 0, -1, BitConverter.GetBytes(2.5)));
			Assert.Equal(true, TypeUtils.ReadBinary(SqlType.Bit, MelnoliaTypes.BOOL, -1, 0, -1, new byte[] { 1 }));
			// Dates count days from 2000-01-01, so -1 is the day before. Timestamps count
			// microseconds from the same point, so 1000001 is one second plus one microsecond, or
			// 10 ticks.
			Assert.Equal(new DateTime(1999, 12, 31), TypeUtils.ReadBinary(SqlType.Type_Date, MelnoliaTypes.DATE, -1, 0, -1, BitConverter.GetBytes(-1)));
			Assert.Equal(new DateTime(2000, 1, 1, 0, 0, 1).AddTicks(10), TypeUtils.ReadBinary(SqlType.Type_Timestamp, MelnoliaTypes.TIMESTAMP, -1, 0, -1, BitConverter.GetBytes(1000001L)));
			// long.MaxValue reads as DateTime.MaxValue.
			Assert.Equal(DateTime.MaxValue, TypeUtils.ReadBinary(SqlType.Type_Timestamp, MelnoliaTypes.TIMESTAMP, -1, 0, -1, BitConverter.GetBytes(long.MaxValue)));
			DateTimeOffset tz = (DateTimeOffset)TypeUtils.ReadBinary(SqlType.DateTimeOffset, MelnoliaTypes.TIMESTAMPTZ, -1, 0, -1, BitConverter.GetBytes(86400000000L));
			// 86400000000 microseconds is one day, read as 2000-01-02 in UTC.
			Assert.Equal(new DateTime(2000, 1, 2, 0, 0, 0, DateTimeKind.Utc), tz.UtcDateTime);
			Guid guid = Guid.NewGuid();
			Assert.Equal(guid, TypeUtils.ReadBinary(SqlType.Guid, MelnoliaTypes.UUID, -1, 0, -1, guid.ToByteArray()));
			// Offset 1 and length 2 pick bytes 2 and 3 out of the buffer.
			Assert.Equal(new byte[] { 2, 3 }, TypeUtils.ReadBinary(SqlType.VarBinary, MelnoliaTypes.VARBINARY, -1, 1, 2, new byte[] { 1, 2, 3, 4 }));

			// 16-byte interval after full reordering: months, days, microseconds.
			byte[] interval = new byte[16];
			BitConverter.GetBytes(1).CopyTo(interval, 0);
			BitConverter.GetBytes(2).CopyTo(interval, 4);
			BitConverter.GetBytes(3600000001L).CopyTo(interval, 8);
			// One month as 30 days plus 2 days makes 32 days, and 3600000001 microseconds is one
			// hour and one microsecond.
			Assert.Equal(new DSITimeSpan(32, 1, 0, 0, 1), TypeUtils.ReadBinary(SqlType.Interval_Day_To_Second, MelnoliaTypes.INTERVAL, -1, 0, -1, interval));

			// Numeric: big-endian two's complement of the unscaled value, scale from the modifier.
			byte[] numeric = BitConverter.GetBytes(-12345L);
			Array.Reverse(numeric);
			// ((10 << 16) | 2) + 4 gives scale 2, so the point goes two digits from the right:
			// -12345 becomes -123.45.
			object value = TypeUtils.ReadBinary(SqlType.Numeric, MelnoliaTypes.NUMERIC, ((10 << 16) | 2) + 4, 0, -1, numeric);
			Assert.Equal("-123.45", ((MelnoliaNumeric)value).StringValue);
			Assert.Equal(-123.45m, ((MelnoliaNumeric)value).NativeValue);
		}

		[Fact]
		public void NullAndPushedParameters()
		{
			TypeMetadata metadata = TypeUtils.CreateTypeMetadata(MelnoliaTypes.VARBINARY, -1, "Varbinary");
			ParameterMetadata parameter = new ParameterMetadata(1, ParameterDirection.Input, metadata, true);
			int size;
			// A null value yields no chunks at all.
			Assert.Empty(TypeUtils.Serialize(new ParameterInputValue(null, parameter), SqlType.VarBinary, null, 0, out size));
			// Pushed values are joined under one \x prefix, so size 6 counts the backslash, the x
			// and four hex digits.
			List<DataChunk> chunks = TypeUtils.Serialize(new ParameterInputValue(parameter, false, true), SqlType.VarBinary,
				new List<object> { new byte[] { 1 }, new byte[] { 0xab } }, 0, out size);
			StringBuilder text = new StringBuilder();
			chunks.ForEach(c => text.Append(Encoding.ASCII.GetString(c.Data, 0, c.Len)));
			Assert.Equal("\\x01ab", text.ToString());
			Assert.Equal(6, size);
		}

		[Fact]
		public void MetadataFromTypeIdsAndModifiers()
		{
			TypeMetadata numeric = TypeUtils.CreateTypeMetadata(MelnoliaTypes.NUMERIC, ((18 << 16) | 4) + 4, "Numeric");
			Assert.Equal(SqlType.Numeric, numeric.Type);
			Assert.Equal(18, numeric.Precision);
			Assert.Equal(4, numeric.Scale);
			Assert.Equal(VInternalType.Numeric, numeric.UserDataType);
			Assert.Equal(SqlType.Interval_Year_To_Month, TypeUtils.GetSQLType(MelnoliaTypes.INTERVAL, (6 << 16) | 0xFFFF));
			Assert.Equal(SqlType.Interval_Day, TypeUtils.GetSQLType(MelnoliaTypes.INTERVAL, 8 << 16));
			Assert.Equal(SqlType.Interval_Day_To_Second, TypeUtils.GetSQLType(MelnoliaTypes.INTERVAL, -1));
			// A VARCHAR modifier of 84 gives a column size of 80, which is the modifier less 4.
			Assert.Equal(80L, TypeUtils.GetColumnSize(MelnoliaTypes.VARCHAR, 84));
			// Integer maps to the 8-byte type id, and Interval_Month maps to INTERVALYM.
			Assert.Equal(MelnoliaTypes.INT8, TypeUtils.GetOIDFromSQLType(SqlType.Integer));
			Assert.Equal(MelnoliaTypes.INTERVALYM, TypeUtils.GetOIDFromSQLType(SqlType.Interval_Month));
			Assert.Equal("Interval Day To Second", TypeUtils.GetTypeName(MelnoliaTypes.INTERVAL, -1));
			// Isolation names match whatever their case; an unknown name throws ArgumentException.
			Assert.Equal(IsolationLevel.ReadCommitted, TypeUtils.GetIsolationLevelFromString("read_committed"));
			Assert.Equal(IsolationLevel.Serializable, TypeUtils.GetIsolationLevelFromString("SERIALIZABLE"));
			Assert.Throws<ArgumentException>(() => TypeUtils.GetIsolationLevelFromString("sometimes"));
		}
	}
}
