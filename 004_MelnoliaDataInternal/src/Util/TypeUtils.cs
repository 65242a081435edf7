using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.Text;
using Melnolia.Data.Internal.DataEngine;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.Internal.IO;

namespace Melnolia.Data.Internal.Util
{
	/// <summary>
	/// Maps the server's type ids and type modifiers to SqlType and TypeMetadata, and moves values
	/// between .NET objects and the wire: parameters always go out as text, row values come in as
	/// text or binary. Type modifiers follow the PostgreSQL layout (length + 4 for strings,
	/// ((precision &lt;&lt; 16) | scale) + 4 for numerics, fraction digits for times, range mask
	/// &lt;&lt; 16 | fraction digits for intervals).
	/// </summary>
	internal static class TypeUtils
	{
		/// <summary>
		/// Day zero of the binary date, time stamp and time stamp with zone values.
		/// </summary>
		private static readonly DateTime s_epoch = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);

		private const long TICKS_PER_MICROSECOND = 10;
		private const long MICROSECONDS_PER_DAY = 86400000000L;
		private const int DEFAULT_FRACTION_DIGITS = 6;
		private const int INTERVAL_LEADING_PRECISION = 9;
		private const int DEFAULT_STRING_SIZE = 65000;
		private const int DEFAULT_LONG_SIZE = 32000000;

		// Interval range bits of the type modifier's upper half.
		private const int RANGE_MONTH = 1 << 1;
		private const int RANGE_YEAR = 1 << 2;
		private const int RANGE_DAY = 1 << 3;
		private const int RANGE_HOUR = 1 << 10;
		private const int RANGE_MINUTE = 1 << 11;
		private const int RANGE_SECOND = 1 << 12;

		private static readonly byte[] s_hexPrefix = Encoding.ASCII.GetBytes("\\x");

		/// <summary>
		/// Reads an isolation level from its enum name, ignoring case, blanks, '_' and '-', so
		/// "read_committed", "READ COMMITTED" and "ReadCommitted" are one level.
		/// </summary>
		/// <exception cref="ArgumentException">The text names no isolation level.</exception>
		public static IsolationLevel GetIsolationLevelFromString(string value)
		{
			if (value == null)
			{
				throw new ArgumentNullException("value");
			}
			string name = value.Replace("_", "").Replace(" ", "").Replace("-", "");
			foreach (IsolationLevel level in Enum.GetValues(typeof(IsolationLevel)))
			{
				if (string.Equals(level.ToString(), name, StringComparison.OrdinalIgnoreCase))
				{
					return level;
				}
			}
			throw new ArgumentException("Unknown isolation level: " + value, "value");
		}

		/// <summary>
		/// Gives the server's name of a built-in type; intervals are named by their range.
		/// </summary>
		public static string GetTypeName(int oid, int typmod)
		{
			switch (oid)
			{
				case MelnoliaTypes.BOOL: return "Boolean";
				case MelnoliaTypes.INT8: return "Integer";
				case MelnoliaTypes.FLOAT8: return "Float";
				case MelnoliaTypes.CHAR: return "Char";
				case MelnoliaTypes.VARCHAR: return "Varchar";
				case MelnoliaTypes.LONGVARCHAR: return "Long Varchar";
				case MelnoliaTypes.DATE: return "Date";
				case MelnoliaTypes.TIME: return "Time";
				case MelnoliaTypes.TIMETZ: return "TimeTz";
				case MelnoliaTypes.TIMESTAMP: return "Timestamp";
				case MelnoliaTypes.TIMESTAMPTZ: return "TimestampTz";
				case MelnoliaTypes.NUMERIC: return "Numeric";
				case MelnoliaTypes.BINARY: return "Binary";
				case MelnoliaTypes.VARBINARY: return "Varbinary";
				case MelnoliaTypes.LONGVARBINARY: return "Long Varbinary";
				case MelnoliaTypes.UUID: return "Uuid";
				case MelnoliaTypes.INTERVAL:
				case MelnoliaTypes.INTERVALYM:
					return "Interval " + GetIntervalType(oid, typmod).ToString().Substring("Interval_".Length).Replace("_", " ");
				default: return "Unknown";
			}
		}

		/// <summary>
		/// The SqlType a column or parameter of the given server type is read and written as.
		/// Unknown types are read as text.
		/// </summary>
		public static SqlType GetSQLType(int oid, int typmod)
		{
			switch (oid)
			{
				case MelnoliaTypes.BOOL: return SqlType.Bit;
				case MelnoliaTypes.INT8: return SqlType.BigInt;
				case MelnoliaTypes.FLOAT8: return SqlType.Double;
				case MelnoliaTypes.CHAR: return SqlType.Char;
				case MelnoliaTypes.VARCHAR: return SqlType.VarChar;
				case MelnoliaTypes.LONGVARCHAR: return SqlType.LongVarChar;
				case MelnoliaTypes.DATE: return SqlType.Type_Date;
				case MelnoliaTypes.TIME:
				case MelnoliaTypes.TIMETZ:
					return SqlType.Type_Time;
				case MelnoliaTypes.TIMESTAMP: return SqlType.Type_Timestamp;
				case MelnoliaTypes.TIMESTAMPTZ: return SqlType.DateTimeOffset;
				case MelnoliaTypes.NUMERIC: return SqlType.Numeric;
				case MelnoliaTypes.BINARY: return SqlType.Binary;
				case MelnoliaTypes.VARBINARY: return SqlType.VarBinary;
				case MelnoliaTypes.LONGVARBINARY: return SqlType.LongVarBinary;
				case MelnoliaTypes.UUID: return SqlType.Guid;
				case MelnoliaTypes.INTERVAL:
				case MelnoliaTypes.INTERVALYM:
					return GetIntervalType(oid, typmod);
				default: return SqlType.VarChar;
			}
		}

		/// <summary>
		/// The server type a parameter of the given SqlType is bound as.
		/// </summary>
		public static int GetOIDFromSQLType(SqlType type)
		{
			switch (type)
			{
				case SqlType.Bit: return MelnoliaTypes.BOOL;
				case SqlType.TinyInt:
				case SqlType.SmallInt:
				case SqlType.Integer:
				case SqlType.BigInt:
					return MelnoliaTypes.INT8;
				case SqlType.Real:
				case SqlType.Float:
				case SqlType.Double:
					return MelnoliaTypes.FLOAT8;
				case SqlType.Numeric:
				case SqlType.Decimal:
					return MelnoliaTypes.NUMERIC;
				case SqlType.Char:
				case SqlType.WChar:
					return MelnoliaTypes.CHAR;
				case SqlType.VarChar:
				case SqlType.WVarChar:
					return MelnoliaTypes.VARCHAR;
				case SqlType.LongVarChar:
				case SqlType.WLongVarChar:
					return MelnoliaTypes.LONGVARCHAR;
				case SqlType.Type_Date: return MelnoliaTypes.DATE;
				case SqlType.Type_Time: return MelnoliaTypes.TIME;
				case SqlType.DateTime:
				case SqlType.Type_Timestamp:
					return MelnoliaTypes.TIMESTAMP;
				case SqlType.DateTimeOffset: return MelnoliaTypes.TIMESTAMPTZ;
				case SqlType.Binary: return MelnoliaTypes.BINARY;
				case SqlType.VarBinary: return MelnoliaTypes.VARBINARY;
				case SqlType.LongVarBinary: return MelnoliaTypes.LONGVARBINARY;
				case SqlType.Guid: return MelnoliaTypes.UUID;
				case SqlType.Interval_Year:
				case SqlType.Interval_Month:
				case SqlType.Interval_Year_To_Month:
					return MelnoliaTypes.INTERVALYM;
				case SqlType.Interval:
				case SqlType.Interval_Day:
				case SqlType.Interval_Hour:
				case SqlType.Interval_Minute:
				case SqlType.Interval_Second:
				case SqlType.Interval_Day_To_Hour:
				case SqlType.Interval_Day_To_Minute:
				case SqlType.Interval_Day_To_Second:
				case SqlType.Interval_Hour_To_Minute:
				case SqlType.Interval_Hour_To_Second:
				case SqlType.Interval_Minute_To_Second:
					return MelnoliaTypes.INTERVAL;
				default:
					return MelnoliaTypes.UNKNOWN;
			}
		}

		/// <summary>
		/// Builds the metadata of a server column or parameter. Numerics carry the user data type
		/// 2002, so their values travel as MelnoliaNumeric wrappers that keep every digit.
		/// </summary>
		public static TypeMetadata CreateTypeMetadata(int oid, int typmod, string typeName)
		{
			SqlType type = GetSQLType(oid, typmod);
			short precision = 0;
			short scale = 0;
			int length = 0;
			switch (oid)
			{
				case MelnoliaTypes.INT8:
					precision = 19;
					break;
				case MelnoliaTypes.FLOAT8:
					precision = 15;
					length = 15;
					break;
				case MelnoliaTypes.NUMERIC:
					GetNumericPrecisionScale(typmod, out precision, out scale);
					length = precision;
					break;
				case MelnoliaTypes.DATE:
					precision = 10;
					length = 10;
					break;
				case MelnoliaTypes.TIME:
				case MelnoliaTypes.TIMETZ:
				case MelnoliaTypes.TIMESTAMP:
				case MelnoliaTypes.TIMESTAMPTZ:
					precision = (short)GetFractionDigits(oid, typmod);
					scale = precision;
					break;
				case MelnoliaTypes.INTERVAL:
				case MelnoliaTypes.INTERVALYM:
					precision = (short)GetFractionDigits(oid, typmod);
					scale = precision;
					length = INTERVAL_LEADING_PRECISION;
					break;
				case MelnoliaTypes.UUID:
					precision = 36;
					length = 36;
					break;
				case MelnoliaTypes.BOOL:
					break;
				default:
					length = (int)Math.Min(GetColumnSize(oid, typmod), int.MaxValue);
					break;
			}
			TypeMetadata metadata = new TypeMetadata(type, typeName, precision, scale, length, true, TypeMetadata.SourceType.Wire);
			if (oid == MelnoliaTypes.NUMERIC)
			{
				metadata.UserDataType = VInternalType.Numeric;
			}
			return metadata;
		}

		/// <summary>
		/// The display size of a column or parameter: the declared length for strings and binaries,
		/// the longest text form for the other types.
		/// </summary>
		public static long GetColumnSize(int oid, int typmod)
		{
			switch (oid)
			{
				case MelnoliaTypes.CHAR:
				case MelnoliaTypes.VARCHAR:
				case MelnoliaTypes.BINARY:
				case MelnoliaTypes.VARBINARY:
					return typmod >= 4 ? typmod - 4 : DEFAULT_STRING_SIZE;
				case MelnoliaTypes.LONGVARCHAR:
				case MelnoliaTypes.LONGVARBINARY:
					return typmod >= 4 ? typmod - 4 : DEFAULT_LONG_SIZE;
				case MelnoliaTypes.BOOL: return 1;
				case MelnoliaTypes.INT8: return 20;
				case MelnoliaTypes.FLOAT8: return 22;
				case MelnoliaTypes.DATE: return 10;
				case MelnoliaTypes.UUID: return 36;
				case MelnoliaTypes.NUMERIC:
					short precision, scale;
					GetNumericPrecisionScale(typmod, out precision, out scale);
					return precision + 2;
				case MelnoliaTypes.TIME:
				case MelnoliaTypes.TIMETZ:
				case MelnoliaTypes.TIMESTAMP:
				case MelnoliaTypes.TIMESTAMPTZ:
					{
						int digits = GetFractionDigits(oid, typmod);
						long size = (oid == MelnoliaTypes.TIME || oid == MelnoliaTypes.TIMETZ ? 8 : 19) + (digits > 0 ? digits + 1 : 0);
						return (oid == MelnoliaTypes.TIMETZ || oid == MelnoliaTypes.TIMESTAMPTZ) ? size + 6 : size;
					}
				case MelnoliaTypes.INTERVAL:
				case MelnoliaTypes.INTERVALYM:
					return INTERVAL_LEADING_PRECISION + 17;
				default:
					return DEFAULT_STRING_SIZE;
			}
		}

		/// <summary>
		/// Turns one input parameter into the text the server reads, in chunks; a pushed parameter
		/// gives one chunk per pushed piece. No chunk at all means NULL.
		/// </summary>
		/// <param name="input">The parameter and its converted value.</param>
		/// <param name="type">The parameter's SqlType, as the server described it.</param>
		/// <param name="pushedData">The pushed pieces, when the parameter is pushed.</param>
		/// <param name="precision">Fraction digits of time values.</param>
		/// <param name="size">The byte count of all chunks.</param>
		public static List<DataChunk> Serialize(ParameterInputValue input, SqlType type, List<object> pushedData, short precision, out int size)
		{
			List<DataChunk> chunks = new List<DataChunk>();
			if (input.IsPushed)
			{
				if (pushedData != null)
				{
					bool hexStarted = false;
					foreach (object piece in pushedData)
					{
						if (piece == null || piece == DBNull.Value)
						{
							continue;
						}
						byte[] bytes = piece as byte[];
						if (bytes != null)
						{
							// Binary pieces are sent as one hex string whose prefix comes once.
							if (!hexStarted)
							{
								AddChunk(chunks, s_hexPrefix);
								hexStarted = true;
							}
							AddChunk(chunks, Encoding.ASCII.GetBytes(ToHex(bytes)));
						}
						else
						{
							AddChunk(chunks, Encoding.UTF8.GetBytes(ToText(piece, type, precision)));
						}
					}
				}
			}
			else if (input.Data != null && input.Data != DBNull.Value)
			{
				AddChunk(chunks, Encoding.UTF8.GetBytes(ToText(input.Data, type, precision)));
			}

			size = 0;
			foreach (DataChunk chunk in chunks)
			{
				size += chunk.Len;
			}
			return chunks;
		}

		/// <summary>
		/// Reads one column of a row into its .NET value: string, byte[], long, double, bool,
		/// DateTime, DateTimeOffset, Guid, DSITimeSpan, DSIMonthSpan or MelnoliaNumeric. Strings and
		/// byte arrays are cut to start at offset and, when maxSize is above zero, to hold at most
		/// maxSize characters or bytes.
		/// </summary>
		/// <returns>True when the column is NULL; wrapper is then null.</returns>
		public static bool Deserialize(SqlType type, int oid, int typmod, FormatCode format, long offset, long maxSize, out object wrapper, RowData data, int column)
		{
			int start = data.getStartByteIndex(column);
			if (data.isNullColumn(column))
			{
				wrapper = null;
				return true;
			}
			int length = data.getColumnLength(column);
			if (format == FormatCode.BINARY)
			{
				wrapper = ReadBinary(type, oid, typmod, offset, maxSize, data.getColumnData(start, length));
			}
			else
			{
				wrapper = ReadText(type, oid, typmod, offset, maxSize, data.getColumnData(start, length));
			}
			return false;
		}

		#region Reading

		/// <summary>
		/// Reads a value in the server's text form.
		/// </summary>
		internal static object ReadText(SqlType type, int oid, int typmod, long offset, long maxSize, byte[] bytes)
		{
			if (oid == MelnoliaTypes.NUMERIC)
			{
				return new MelnoliaNumeric(bytes, VType.DataDestination.Application);
			}
			if (TypeUtilities.IsBinaryType(type))
			{
				return Cut(DecodeBytea(Encoding.ASCII.GetString(bytes)), offset, maxSize);
			}
			string text = Encoding.UTF8.GetString(bytes);
			switch (type)
			{
				case SqlType.Bit:
					return text == "t" || text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
				case SqlType.BigInt:
					return long.Parse(text, CultureInfo.InvariantCulture);
				case SqlType.Double:
					return ParseDouble(text);
				case SqlType.Guid:
					return new Guid(text);
				case SqlType.Type_Date:
					return ParseTimestamp(text, true, false);
				case SqlType.Type_Time:
					{
						int pos = 0;
						long ticks = ParseTimeOfDay(text, ref pos);
						return DateTime.MinValue.AddTicks(ticks);
					}
				case SqlType.Type_Timestamp:
					return ParseTimestamp(text, false, false);
				case SqlType.DateTimeOffset:
					return ParseTimestamp(text, false, true);
				default:
					if (TypeUtilities.IsIntervalType(type))
					{
						long months, days, micros;
						ParseInterval(text, out months, out days, out micros);
						return MakeInterval(type, oid, typmod, months, days, micros);
					}
					return Cut(text, offset, maxSize);
			}
		}

		/// <summary>
		/// Reads a value in binary form. RowData has already turned the multi-byte numbers of the
		/// date, time, interval, integer and float types into host order, and the uuid into the
		/// Guid byte layout.
		/// </summary>
		internal static object ReadBinary(SqlType type, int oid, int typmod, long offset, long maxSize, byte[] bytes)
		{
			int length = bytes.Length;
			if (oid == MelnoliaTypes.NUMERIC)
			{
				short precision, scale;
				GetNumericPrecisionScale(typmod, out precision, out scale);
				return new MelnoliaNumeric(bytes, precision, scale, VType.DataDestination.Application);
			}
			if (TypeUtilities.IsBinaryType(type))
			{
				return Cut(bytes, offset, maxSize);
			}
			switch (type)
			{
				case SqlType.Bit:
					return bytes[0] != 0;
				case SqlType.BigInt:
					return ReadInteger(bytes, 0, length);
				case SqlType.Double:
					return length == 4 ? BitConverter.ToSingle(bytes, 0) : BitConverter.ToDouble(bytes, 0);
				case SqlType.Guid:
					return new Guid(bytes);
				case SqlType.Type_Date:
					{
						long days = ReadInteger(bytes, 0, length);
						if (days == int.MaxValue || days == long.MaxValue)
						{
							return DateTime.MaxValue.Date;
						}
						if (days == int.MinValue || days == long.MinValue)
						{
							return DateTime.MinValue;
						}
						return s_epoch.AddDays(days);
					}
				case SqlType.Type_Time:
					// A time with zone holds its zone in the first four (reordered) bytes.
					return DateTime.MinValue.AddTicks(BitConverter.ToInt64(bytes, length - 8) * TICKS_PER_MICROSECOND);
				case SqlType.Type_Timestamp:
					return FromMicroseconds(BitConverter.ToInt64(bytes, 0));
				case SqlType.DateTimeOffset:
					{
						long micros = BitConverter.ToInt64(bytes, 0);
						if (micros == long.MaxValue)
						{
							return DateTimeOffset.MaxValue;
						}
						if (micros == long.MinValue)
						{
							return DateTimeOffset.MinValue;
						}
						return new DateTimeOffset(DateTime.SpecifyKind(FromMicroseconds(micros), DateTimeKind.Utc)).ToLocalTime();
					}
				default:
					if (TypeUtilities.IsIntervalType(type))
					{
						long months = 0, days = 0, micros;
						if (length >= 16)
						{
							// months, days, microseconds after the reordering of all 16 bytes
							months = BitConverter.ToInt32(bytes, 0);
							days = BitConverter.ToInt32(bytes, 4);
							micros = BitConverter.ToInt64(bytes, 8);
						}
						else if (oid == MelnoliaTypes.INTERVALYM)
						{
							months = BitConverter.ToInt64(bytes, 0);
							micros = 0;
						}
						else
						{
							micros = BitConverter.ToInt64(bytes, 0);
						}
						return MakeInterval(type, oid, typmod, months, days, micros);
					}
					return Cut(Encoding.UTF8.GetString(bytes), offset, maxSize);
			}
		}

		private static long ReadInteger(byte[] bytes, int start, int length)
		{
			switch (length)
			{
				case 1: return (sbyte)bytes[start];
				case 2: return BitConverter.ToInt16(bytes, start);
				case 4: return BitConverter.ToInt32(bytes, start);
				default: return BitConverter.ToInt64(bytes, start);
			}
		}

		private static DateTime FromMicroseconds(long micros)
		{
			if (micros == long.MaxValue)
			{
				return DateTime.MaxValue;
			}
			if (micros == long.MinValue)
			{
				return DateTime.MinValue;
			}
			return s_epoch.AddTicks(micros * TICKS_PER_MICROSECOND);
		}

		private static double ParseDouble(string text)
		{
			switch (text)
			{
				case "NaN": return double.NaN;
				case "Infinity": return double.PositiveInfinity;
				case "-Infinity": return double.NegativeInfinity;
				default: return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Reads an ISO date or time stamp, "yyyy-MM-dd[ HH:mm:ss[.f...]][+zz[:mm[:ss]]][ BC]", or
		/// infinity. With zone, the value is a DateTimeOffset, otherwise a DateTime.
		/// </summary>
		private static object ParseTimestamp(string text, bool dateOnly, bool withZone)
		{
			if (text == "infinity")
			{
				return withZone ? (object)DateTimeOffset.MaxValue : DateTime.MaxValue;
			}
			if (text == "-infinity")
			{
				return withZone ? (object)DateTimeOffset.MinValue : DateTime.MinValue;
			}
			int pos = 0;
			int year = ReadNumber(text, ref pos);
			Expect(text, ref pos, '-');
			int month = ReadNumber(text, ref pos);
			Expect(text, ref pos, '-');
			int day = ReadNumber(text, ref pos);
			DateTime value = new DateTime(year, month, day);
			if (!dateOnly && pos < text.Length && text[pos] == ' ' && pos + 1 < text.Length && char.IsDigit(text[pos + 1]))
			{
				pos++;
				value = value.AddTicks(ParseTimeOfDay(text, ref pos));
			}
			if (!withZone)
			{
				return value;
			}
			TimeSpan zone = TimeSpan.Zero;
			if (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
			{
				zone = ParseZone(text, ref pos);
			}
			return new DateTimeOffset(value, zone);
		}

		/// <summary>
		/// Reads "HH:mm:ss[.f...]" from pos and gives its ticks; a zone that follows is skipped.
		/// </summary>
		private static long ParseTimeOfDay(string text, ref int pos)
		{
			int hour = ReadNumber(text, ref pos);
			Expect(text, ref pos, ':');
			int minute = ReadNumber(text, ref pos);
			long ticks = hour * TimeSpan.TicksPerHour + minute * TimeSpan.TicksPerMinute;
			if (pos < text.Length && text[pos] == ':')
			{
				pos++;
				ticks += ReadNumber(text, ref pos) * TimeSpan.TicksPerSecond;
			}
			ticks += ReadFraction(text, ref pos);
			return ticks;
		}

		/// <summary>
		/// Reads ".f..." at pos as ticks; seven digits at most count.
		/// </summary>
		private static long ReadFraction(string text, ref int pos)
		{
			if (pos >= text.Length || text[pos] != '.')
			{
				return 0;
			}
			pos++;
			long ticks = 0;
			long unit = TimeSpan.TicksPerSecond;
			while (pos < text.Length && char.IsDigit(text[pos]))
			{
				unit /= 10;
				ticks += (text[pos] - '0') * unit;
				pos++;
			}
			return ticks;
		}

		private static TimeSpan ParseZone(string text, ref int pos)
		{
			bool negative = text[pos] == '-';
			pos++;
			int hours = ReadNumber(text, ref pos);
			int minutes = 0;
			if (pos < text.Length && text[pos] == ':')
			{
				pos++;
				minutes = ReadNumber(text, ref pos);
			}
			// Seconds in a zone cannot be held by DateTimeOffset; they are skipped.
			if (pos < text.Length && text[pos] == ':')
			{
				pos++;
				ReadNumber(text, ref pos);
			}
			TimeSpan zone = new TimeSpan(hours, minutes, 0);
			return negative ? zone.Negate() : zone;
		}

		private static int ReadNumber(string text, ref int pos)
		{
			int begin = pos;
			int value = 0;
			while (pos < text.Length && char.IsDigit(text[pos]))
			{
				value = value * 10 + (text[pos] - '0');
				pos++;
			}
			if (pos == begin)
			{
				throw new FormatException("Number expected at " + begin + " in \"" + text + "\"");
			}
			return value;
		}

		private static void Expect(string text, ref int pos, char c)
		{
			if (pos >= text.Length || text[pos] != c)
			{
				throw new FormatException("'" + c + "' expected at " + pos + " in \"" + text + "\"");
			}
			pos++;
		}

		/// <summary>
		/// Reads an interval in the server's text form, such as "1 year 2 mons -3 days +04:05:06.5"
		/// or "@ 1 day 2 hours ago", into months, days and microseconds.
		/// </summary>
		private static void ParseInterval(string text, out long months, out long days, out long micros)
		{
			months = 0;
			days = 0;
			micros = 0;
			string[] parts = text.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			bool ago = false;
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				if (part == "@")
				{
					continue;
				}
				if (part == "ago")
				{
					ago = true;
					continue;
				}
				if (part.IndexOf(':') >= 0)
				{
					bool negative = part[0] == '-';
					int pos = (part[0] == '-' || part[0] == '+') ? 1 : 0;
					long ticks = ParseTimeOfDay(part, ref pos);
					micros += (negative ? -ticks : ticks) / TICKS_PER_MICROSECOND;
					continue;
				}
				decimal number = decimal.Parse(part, NumberStyles.Float, CultureInfo.InvariantCulture);
				string unit = (i + 1 < parts.Length) ? parts[++i].ToLowerInvariant() : "sec";
				if (unit.StartsWith("mil"))
				{
					months += (long)(number * 12000);
				}
				else if (unit.StartsWith("cent"))
				{
					months += (long)(number * 1200);
				}
				else if (unit.StartsWith("dec"))
				{
					months += (long)(number * 120);
				}
				else if (unit.StartsWith("y"))
				{
					months += (long)(number * 12);
				}
				else if (unit.StartsWith("mon"))
				{
					months += (long)number;
				}
				else if (unit.StartsWith("w"))
				{
					days += (long)(number * 7);
				}
				else if (unit.StartsWith("d"))
				{
					days += (long)number;
				}
				else if (unit.StartsWith("h"))
				{
					micros += (long)(number * 3600000000m);
				}
				else if (unit.StartsWith("mi"))
				{
					micros += (long)(number * 60000000m);
				}
				else if (unit.StartsWith("s"))
				{
					micros += (long)(number * 1000000m);
				}
				else
				{
					throw new FormatException("Unknown interval unit \"" + unit + "\" in \"" + text + "\"");
				}
			}
			if (ago)
			{
				months = -months;
				days = -days;
				micros = -micros;
			}
		}

		/// <summary>
		/// Builds the interval value of an interval SqlType: a DSIMonthSpan from the months for the
		/// year-month types, otherwise a DSITimeSpan whose leading field takes all larger units (a
		/// month counts 30 days). The fraction is kept to the type's fraction digits.
		/// </summary>
		private static object MakeInterval(SqlType type, int oid, int typmod, long months, long days, long micros)
		{
			switch (type)
			{
				case SqlType.Interval_Year:
				case SqlType.Interval_Month:
				case SqlType.Interval_Year_To_Month:
					{
						ulong total = (ulong)Math.Abs(months);
						DSIMonthSpan span = type == SqlType.Interval_Year ? new DSIMonthSpan((uint)(total / 12), 0)
							: type == SqlType.Interval_Month ? new DSIMonthSpan(0, (uint)total)
							: new DSIMonthSpan((uint)(total / 12), (uint)(total % 12));
						span.IsNegative = months < 0;
						return span;
					}
			}
			long all = (months * 30 + days) * MICROSECONDS_PER_DAY + micros;
			ulong a = (ulong)Math.Abs(all);
			int digits = GetFractionDigits(oid, typmod);
			uint fraction = (uint)((a % 1000000) / (ulong)Math.Pow(10, DEFAULT_FRACTION_DIGITS - digits));
			ulong seconds = a / 1000000;
			ulong s = seconds % 60, m = seconds / 60 % 60, h = seconds / 3600 % 24, d = seconds / 86400;
			DSITimeSpan result;
			switch (type)
			{
				case SqlType.Interval_Day:
					result = new DSITimeSpan((uint)d, 0);
					break;
				case SqlType.Interval_Hour:
					result = new DSITimeSpan((uint)(seconds / 3600), 0, 0, 0);
					break;
				case SqlType.Interval_Minute:
					result = new DSITimeSpan(0, (uint)(seconds / 60), 0, 0);
					break;
				case SqlType.Interval_Second:
					result = new DSITimeSpan(0, 0, (uint)seconds, fraction);
					break;
				case SqlType.Interval_Day_To_Hour:
					result = new DSITimeSpan((uint)d, (uint)h);
					break;
				case SqlType.Interval_Day_To_Minute:
					result = new DSITimeSpan((uint)d, (uint)h, (uint)m, 0, 0);
					break;
				case SqlType.Interval_Hour_To_Minute:
					result = new DSITimeSpan((uint)(seconds / 3600), (uint)m, 0, 0);
					break;
				case SqlType.Interval_Hour_To_Second:
					result = new DSITimeSpan((uint)(seconds / 3600), (uint)m, (uint)s, fraction);
					break;
				case SqlType.Interval_Minute_To_Second:
					result = new DSITimeSpan(0, (uint)(seconds / 60), (uint)s, fraction);
					break;
				default:
					result = new DSITimeSpan((uint)d, (uint)h, (uint)m, (uint)s, fraction);
					break;
			}
			result.IsNegative = all < 0;
			return result;
		}

		/// <summary>
		/// Reads bytea text: hex "\x0aff" or the escape form with "\\" and "\ooo".
		/// </summary>
		private static byte[] DecodeBytea(string text)
		{
			if (text.StartsWith("\\x"))
			{
				byte[] result = new byte[(text.Length - 2) / 2];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = byte.Parse(text.Substring(2 + 2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
				}
				return result;
			}
			List<byte> bytes = new List<byte>(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '\\' && i + 1 < text.Length && text[i + 1] == '\\')
				{
					bytes.Add((byte)'\\');
					i++;
				}
				else if (text[i] == '\\' && i + 3 < text.Length)
				{
					bytes.Add(System.Convert.ToByte(text.Substring(i + 1, 3), 8));
					i += 3;
				}
				else
				{
					bytes.Add((byte)text[i]);
				}
			}
			return bytes.ToArray();
		}

		private static string Cut(string value, long offset, long maxSize)
		{
			if (offset <= 0 && (maxSize <= 0 || maxSize >= value.Length))
			{
				return value;
			}
			int begin = (int)Math.Min(Math.Max(offset, 0), value.Length);
			int count = value.Length - begin;
			if (maxSize > 0 && maxSize < count)
			{
				count = (int)maxSize;
			}
			return value.Substring(begin, count);
		}

		private static byte[] Cut(byte[] value, long offset, long maxSize)
		{
			if (offset <= 0 && (maxSize <= 0 || maxSize >= value.Length))
			{
				return value;
			}
			int begin = (int)Math.Min(Math.Max(offset, 0), value.Length);
			int count = value.Length - begin;
			if (maxSize > 0 && maxSize < count)
			{
				count = (int)maxSize;
			}
			byte[] result = new byte[count];
			Array.Copy(value, begin, result, 0, count);
			return result;
		}

		#endregion

		#region Writing

		/// <summary>
		/// The text form the server reads for a value bound as the given SqlType.
		/// </summary>
		private static string ToText(object value, SqlType type, short precision)
		{
			int digits = (precision < 0 || precision > 7) ? 7 : precision;
			string fraction = digits > 0 ? "." + new string('f', digits) : "";
			if (value is string)
			{
				return (string)value;
			}
			if (value is VType)
			{
				return ((VType)value).StringValue;
			}
			if (value is byte[])
			{
				return "\\x" + ToHex((byte[])value);
			}
			if (value is bool)
			{
				return (bool)value ? "1" : "0";
			}
			if (value is double)
			{
				return FormatDouble((double)value);
			}
			if (value is float)
			{
				return FormatDouble((float)value);
			}
			if (value is DateTime)
			{
				DateTime dateTime = (DateTime)value;
				switch (type)
				{
					case SqlType.Type_Date:
						return dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
					case SqlType.Type_Time:
						return dateTime.ToString("HH:mm:ss" + fraction, CultureInfo.InvariantCulture);
					default:
						return dateTime.ToString("yyyy-MM-dd HH:mm:ss" + fraction, CultureInfo.InvariantCulture);
				}
			}
			if (value is DateTimeOffset)
			{
				DateTimeOffset dateTime = (DateTimeOffset)value;
				string format = type == SqlType.Type_Time ? "HH:mm:ss" : "yyyy-MM-dd HH:mm:ss";
				return dateTime.ToString(format + fraction + "zzz", CultureInfo.InvariantCulture);
			}
			if (value is DSITimeSpan)
			{
				DSITimeSpan span = (DSITimeSpan)value;
				string sign = span.IsNegative ? "-" : "";
				StringBuilder text = new StringBuilder();
				text.AppendFormat(CultureInfo.InvariantCulture, "{0}{1} days {0}{2} hours {0}{3} mins {0}{4}", sign, span.Day, span.Hour, span.Minute, span.Second);
				// The fraction counts units of the type's fraction digits.
				if (span.Fraction != 0)
				{
					int fractionDigits = (precision <= 0 || precision > 9) ? DEFAULT_FRACTION_DIGITS : precision;
					text.Append('.').Append(span.Fraction.ToString(new string('0', fractionDigits), CultureInfo.InvariantCulture));
				}
				text.Append(" secs");
				return text.ToString();
			}
			if (value is DSIMonthSpan)
			{
				DSIMonthSpan span = (DSIMonthSpan)value;
				string sign = span.IsNegative ? "-" : "";
				return string.Format(CultureInfo.InvariantCulture, "{0}{1} years {0}{2} mons", sign, span.Year, span.Month);
			}
			if (value is TimeSpan)
			{
				TimeSpan span = (TimeSpan)value;
				string sign = span.Ticks < 0 ? "-" : "";
				span = span.Duration();
				return string.Format(CultureInfo.InvariantCulture, "{0}{1} days {0}{2}", sign, span.Days, new TimeSpan(span.Ticks % TimeSpan.TicksPerDay).ToString("c", CultureInfo.InvariantCulture));
			}
			if (value is Guid)
			{
				return ((Guid)value).ToString("D");
			}
			if (value is SqlDecimal)
			{
				return ((SqlDecimal)value).ToString();
			}
			if (value is char[])
			{
				return new string((char[])value);
			}
			return System.Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		private static string FormatDouble(double value)
		{
			if (double.IsNaN(value))
			{
				return "NaN";
			}
			if (double.IsPositiveInfinity(value))
			{
				return "Infinity";
			}
			if (double.IsNegativeInfinity(value))
			{
				return "-Infinity";
			}
			return value.ToString("R", CultureInfo.InvariantCulture);
		}

		private static string ToHex(byte[] bytes)
		{
			StringBuilder hex = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes)
			{
				hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
			}
			return hex.ToString();
		}

		private static void AddChunk(List<DataChunk> chunks, byte[] bytes)
		{
			chunks.Add(new DataChunk { Data = bytes, Len = bytes.Length });
		}

		#endregion

		#region Type modifiers

		/// <summary>
		/// Precision and scale of a numeric type modifier; without one, 1024 digits of which up to
		/// 28 (all a decimal holds) may stand behind the point, so no value is cut on the way in.
		/// </summary>
		private static void GetNumericPrecisionScale(int typmod, out short precision, out short scale)
		{
			if (typmod < 4)
			{
				precision = 1024;
				scale = 28;
				return;
			}
			precision = (short)(((typmod - 4) >> 16) & 0xFFFF);
			scale = (short)((typmod - 4) & 0xFFFF);
		}

		/// <summary>
		/// Fraction digits of a time, time stamp or interval type modifier; 6 when not given.
		/// </summary>
		private static int GetFractionDigits(int oid, int typmod)
		{
			if (typmod < 0)
			{
				return DEFAULT_FRACTION_DIGITS;
			}
			int digits = (oid == MelnoliaTypes.INTERVAL || oid == MelnoliaTypes.INTERVALYM) ? typmod & 0xFFFF : typmod;
			return (digits >= 0 && digits <= DEFAULT_FRACTION_DIGITS) ? digits : DEFAULT_FRACTION_DIGITS;
		}

		/// <summary>
		/// The interval SqlType named by the range of an interval type modifier; day to second
		/// (or year to month for the year-month type) when no range is given.
		/// </summary>
		private static SqlType GetIntervalType(int oid, int typmod)
		{
			int range = typmod < 0 ? 0x7FFF : (typmod >> 16) & 0x7FFF;
			switch (range)
			{
				case RANGE_YEAR: return SqlType.Interval_Year;
				case RANGE_MONTH: return SqlType.Interval_Month;
				case RANGE_YEAR | RANGE_MONTH: return SqlType.Interval_Year_To_Month;
				case RANGE_DAY: return SqlType.Interval_Day;
				case RANGE_HOUR: return SqlType.Interval_Hour;
				case RANGE_MINUTE: return SqlType.Interval_Minute;
				case RANGE_SECOND: return SqlType.Interval_Second;
				case RANGE_DAY | RANGE_HOUR: return SqlType.Interval_Day_To_Hour;
				case RANGE_DAY | RANGE_HOUR | RANGE_MINUTE: return SqlType.Interval_Day_To_Minute;
				case RANGE_HOUR | RANGE_MINUTE: return SqlType.Interval_Hour_To_Minute;
				case RANGE_HOUR | RANGE_MINUTE | RANGE_SECOND: return SqlType.Interval_Hour_To_Second;
				case RANGE_MINUTE | RANGE_SECOND: return SqlType.Interval_Minute_To_Second;
				default:
					return oid == MelnoliaTypes.INTERVALYM ? SqlType.Interval_Year_To_Month : SqlType.Interval_Day_To_Second;
			}
		}

		#endregion
	}
}
