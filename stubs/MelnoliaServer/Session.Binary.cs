// Stands in for the Melnolia database server: result rows in binary form for a session that asked
// for it (startup parameter binary_data_protocol=1). PostgreSQL still answers in text; each value is
// rewritten into the server's binary layout: big-endian integers (int8), floats (float8), days
// (date) and microseconds (time, timestamp, UTC for timestamptz) since 2000-01-01, time with zone
// as microseconds and zone, interval as microseconds, days and months, numeric as the big-endian
// two's complement of its unscaled value, uuid as its 16 bytes, bytea as its bytes; text as it is.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using System.Text;

namespace MelnoliaServer
{
    /// <summary>PostgreSQL type and modifier per result column, null where the column stays text.</summary>
    internal sealed class RowLayout
    {
        public int[] Oids;
        public int[] Typmods;
        public bool[] Binary;
    }

    internal sealed partial class Session
    {
        private const long MicrosPerDay = 86400L * 1000000L;

        /// <summary>The provider asked for binary results at startup.</summary>
        private bool m_binary;

        /// <summary>
        /// Whether a column goes in binary: all but numeric without precision and scale, which the
        /// provider reads only as text.
        /// </summary>
        private bool SendsBinary(int oid, int typmod)
        {
            return m_binary && !(oid == 1700 && typmod < 4);
        }

        /// <summary>A DataRow with the binary columns of the layout rewritten; the row as it is without a layout.</summary>
        private static Message BinaryRow(Message m, RowLayout layout)
        {
            if (layout == null)
                return m;
            var r = new BodyReader(m.Body);
            int n = r.Int16();
            var b = new BodyBuilder().Int16(n);
            for (int i = 0; i < n; i++)
            {
                int length = r.Int32();
                if (length < 0)
                {
                    b.Int32(-1);
                    continue;
                }
                byte[] value = r.Bytes(length);
                if (i < layout.Binary.Length && layout.Binary[i])
                    value = ToBinary(layout.Oids[i], layout.Typmods[i], Encoding.UTF8.GetString(value)) ?? value;
                b.Int32(value.Length).Bytes(value);
            }
            return b.ToMessage('D');
        }

        /// <summary>A value's binary form by its PostgreSQL type; null where it is the text's bytes.</summary>
        private static byte[] ToBinary(int oid, int typmod, string text)
        {
            var b = new BodyBuilder();
            switch (oid)
            {
                case 16: return new[] { (byte)(text == "t" ? 1 : 0) };
                case 20: case 21: case 23: case 26: return b.Int64(long.Parse(text, CultureInfo.InvariantCulture)).ToArray();
                case 700: case 701: return b.Int64(BitConverter.DoubleToInt64Bits(double.Parse(text, CultureInfo.InvariantCulture))).ToArray();
                case 1082: return b.Int64(text.EndsWith("infinity") ? Infinity(text) : Days(text)).ToArray();
                case 1083: return b.Int64(TimeOfDay(text, 0)).ToArray();
                case 1266:
                    {
                        int zone = ZoneStart(text, 0);
                        return b.Int64(TimeOfDay(text.Substring(0, zone), 0)).Int32(-Offset(text.Substring(zone))).ToArray();
                    }
                case 1114: case 1184: return b.Int64(text.EndsWith("infinity") ? Infinity(text) : Timestamp(text, oid == 1184)).ToArray();
                case 1186: return Interval(text);
                case 1700: return Numeric(text, (typmod - 4) & 0xffff);
                case 2950:
                    {
                        string hex = text.Replace("-", "");
                        return Enumerable.Range(0, 16).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16)).ToArray();
                    }
                case 17: return Bytea(text);
                default: return null;
            }
        }

        private static long Infinity(string text)
        {
            return text.StartsWith("-") ? long.MinValue : long.MaxValue;
        }

        /// <summary>Days since 2000-01-01 of "yyyy-mm-dd" (with " BC" for years before 1).</summary>
        private static long Days(string text)
        {
            string[] p = text.Substring(0, text.IndexOf('-', 1) + 6).Split('-');
            long y = long.Parse(p[0], CultureInfo.InvariantCulture);
            if (text.EndsWith(" BC"))
                y = 1 - y;
            int m = int.Parse(p[1], CultureInfo.InvariantCulture), d = int.Parse(p[2], CultureInfo.InvariantCulture);
            // Days of the proleptic Gregorian calendar, counted from 1970-01-01, then from 2000-01-01.
            y -= m <= 2 ? 1 : 0;
            long era = (y >= 0 ? y : y - 399) / 400;
            long yoe = y - era * 400;
            long doy = (153 * (m + (m > 2 ? -3 : 9)) + 2) / 5 + d - 1;
            return era * 146097 + yoe * 365 + yoe / 4 - yoe / 100 + doy - 719468 - 10957;
        }

        /// <summary>Microseconds of "hh:mm:ss[.ffffff]" from position start up to a zone or the end.</summary>
        private static long TimeOfDay(string text, int start)
        {
            int end = ZoneStart(text, start);
            string[] p = text.Substring(start, end - start).Split(':');
            return (long.Parse(p[0], CultureInfo.InvariantCulture) * 3600 + long.Parse(p[1], CultureInfo.InvariantCulture) * 60) * 1000000
                + (long)Math.Round(decimal.Parse(p[2], CultureInfo.InvariantCulture) * 1000000);
        }

        /// <summary>Where a "+hh[:mm[:ss]]" or "-hh..." zone starts after position start, else the end (or " BC").</summary>
        private static int ZoneStart(string text, int start)
        {
            int i = text.IndexOfAny(new[] { '+', '-' }, start);
            if (i >= 0)
                return i;
            return text.EndsWith(" BC") ? text.Length - 3 : text.Length;
        }

        /// <summary>Seconds east of UTC of "+hh[:mm[:ss]]".</summary>
        private static int Offset(string zone)
        {
            string[] p = zone.Substring(1).Split(':');
            int seconds = 0;
            for (int i = 0; i < p.Length; i++)
                seconds += int.Parse(p[i], CultureInfo.InvariantCulture) * (i == 0 ? 3600 : i == 1 ? 60 : 1);
            return zone[0] == '-' ? -seconds : seconds;
        }

        /// <summary>Microseconds since 2000-01-01 of "yyyy-mm-dd hh:mm:ss[.ffffff][zone][ BC]", in UTC when zoned.</summary>
        private static long Timestamp(string text, bool zoned)
        {
            int space = text.IndexOf(' ');
            long micros = Days(text) * MicrosPerDay + TimeOfDay(text, space + 1);
            if (zoned)
            {
                int zone = ZoneStart(text, space + 1);
                string offset = text.Substring(zone, (text.EndsWith(" BC") ? text.Length - 3 : text.Length) - zone);
                if (offset.Length > 0)
                    micros -= Offset(offset) * 1000000L;
            }
            return micros;
        }

        /// <summary>An interval in PostgreSQL's output ("1 year 2 mons -3 days +04:05:06.5"): microseconds, days, months.</summary>
        private static byte[] Interval(string text)
        {
            long months = 0, days = 0, micros = 0;
            string[] t = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < t.Length; i++)
            {
                if (t[i].Contains(':'))
                {
                    bool negative = t[i][0] == '-';
                    micros += (negative ? -1 : 1) * TimeOfDay(t[i].TrimStart('+', '-'), 0);
                    continue;
                }
                long n = long.Parse(t[i], CultureInfo.InvariantCulture);
                string unit = i + 1 < t.Length ? t[++i] : "";
                if (unit.StartsWith("year"))
                    months += n * 12;
                else if (unit.StartsWith("mon"))
                    months += n;
                else
                    days += n;
            }
            return new BodyBuilder().Int64(micros).Int32((int)days).Int32((int)months).ToArray();
        }

        /// <summary>The unscaled value at the column's scale as big-endian two's complement, in whole 8-byte words.</summary>
        private static byte[] Numeric(string text, int scale)
        {
            int point = text.IndexOf('.');
            int digits = point < 0 ? 0 : text.Length - point - 1;
            BigInteger unscaled = BigInteger.Parse(text.Replace(".", ""), CultureInfo.InvariantCulture);
            if (digits < scale)
                unscaled *= BigInteger.Pow(10, scale - digits);
            else if (digits > scale)
                unscaled /= BigInteger.Pow(10, digits - scale);
            byte[] little = unscaled.ToByteArray();
            var b = new byte[(little.Length + 7) / 8 * 8];
            byte fill = (byte)(unscaled.Sign < 0 ? 0xff : 0);
            for (int i = 0; i < b.Length; i++)
                b[b.Length - 1 - i] = i < little.Length ? little[i] : fill;
            return b;
        }

        /// <summary>bytea in the escape output the session asks PostgreSQL for: "\\" and "\ooo" escapes.</summary>
        private static byte[] Bytea(string text)
        {
            var bytes = new List<byte>(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != '\\')
                    bytes.Add((byte)text[i]);
                else if (text[i + 1] == '\\')
                    bytes.Add((byte)text[++i]);
                else
                {
                    bytes.Add(Convert.ToByte(text.Substring(i + 1, 3), 8));
                    i += 3;
                }
            }
            return bytes.ToArray();
        }
    }
}
