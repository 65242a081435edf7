/*
 * Tests two parts the client depends on: MelnoliaConnectionStringBuilder, with its defaults, key
 * and value aliases and rejection of illegal values, and DataConverter, which converts values
 * between application-side and wire-side type metadata. The static constructor installs the
 * DataConverter, TypeMetadataFactory and TypeUtilities instances before any test runs, so
 * conversions work without an open connection. Every conversion goes through Convert, which takes
 * metadata built by App or Wire and gathers warnings in a Warnings listener. Direction matters:
 * going from wire to application, a lost fraction only posts a warning, while going from
 * application to wire the same input throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Threading;
using Melnolia.Data.Internal.Core;
using Melnolia.Data.Internal.DotNetDSI;
using Melnolia.Data.Internal.DotNetDSI.DataEngine;
using Melnolia.Data.MelnoliaClient;
using Xunit;

namespace Melnolia.Data.Tests
{
	/// <summary>
	/// The connection string builder's keys, aliases and defaults, and the data converter the
	/// reader's typed getters and the parameter binding go through.
	/// </summary>
	public class ConverterTests
	{
		[Fact]
		public void BuilderDefaultsWhenKeysAreUnset()
		{
			// A fresh builder reports its defaults through the typed properties, while Host, User
			// and BackupServerNode stay null, not empty.
			var b = new MelnoliaConnectionStringBuilder();
			Assert.Equal(5433, b.Port);
			Assert.True(b.BinaryTransfer);
			Assert.True(b.AutoCommit);
			Assert.False(b.ReadOnly);
			Assert.False(b.SSL);
			Assert.False(b.Pooling);
			Assert.Equal(1, b.MinPoolSize);
			Assert.Equal(20, b.MaxPoolSize);
			Assert.Equal(8192, b.ResultBufferSize);
			Assert.Equal(0, b.ConnectionTimeout);
			Assert.Equal(IsolationLevel.ReadCommitted, b.IsolationLevel);
			Assert.Equal("melnolia", b.KerberosServiceName);
			Assert.Equal(AddressFamilyPreference.None, b.PreferredAddressFamily);
			Assert.Null(b.Host);
			Assert.Null(b.User);
			Assert.Null(b.BackupServerNode);
		}

		[Fact]
		public void BuilderTranslatesKeyAndValueAliases()
		{
			// Key aliases (server, uid, pwd, timeout, rowbuffersize, txnisolation) land on the
			// canonical properties, and value aliases such as yes, on, 0, off, SSPI, serializable
			// and ipv6 are parsed to typed values whatever their case.
			var b = new MelnoliaConnectionStringBuilder(
				"server=db1;uid=ann;pwd=pw;timeout=7;rowbuffersize=100;SSL=yes;Pooling=on;AutoCommit=0;" +
				"IntegratedSecurity=SSPI;txnisolation=serializable;PreferredAddressFamily=ipv6;BinaryTransfer=off");
			Assert.Equal("db1", b.Host);
			Assert.Equal("ann", b.User);
			Assert.Equal("pw", b.Password);
			Assert.Equal(7, b.ConnectionTimeout);
			Assert.Equal(100, b.ResultBufferSize);
			Assert.True(b.SSL);
			Assert.True(b.Pooling);
			Assert.False(b.AutoCommit);
			Assert.True(b.IntegratedSecurity);
			Assert.False(b.BinaryTransfer);
			Assert.Equal(IsolationLevel.Serializable, b.IsolationLevel);
			Assert.Equal(AddressFamilyPreference.Ipv6, b.PreferredAddressFamily);
			// The indexer gives back the normalized text under the canonical key: timeout=7 reads
			// as "7" under ConnectionTimeout, and SSL=yes reads as "true" even through the
			// lower-case key ssl.
			Assert.Equal("7", b["ConnectionTimeout"]);
			Assert.Equal("true", b["ssl"]);

			b.Port = 5444;
			Assert.Equal("5444", b["Port"]);
			// Setting a key to the empty string removes it, so Port falls back to its default of
			// 5433.
			b["Port"] = "";
			Assert.False(b.ContainsKey("Port"));
			Assert.Equal(5433, b.Port);
		}

		[Fact]
		public void BuilderRejectsIllegalValues()
		{
			var b = new MelnoliaConnectionStringBuilder("Host=h");
			// Values that aren't boolean throw ArgumentException, and 4096 is not accepted as an
			// isolation level.
			Assert.Throws<ArgumentException>(() => b["SSL"] = "maybe");
			// The sspi alias belongs to IntegratedSecurity alone.
			Assert.Throws<ArgumentException>(() => b["SSL"] = "sspi");
			Assert.Throws<ArgumentException>(() => b["IsolationLevel"] = "4096");
			// A port that isn't numeric throws MelnoliaException instead, with the key in its
			// message; the constructor throws the same type for an invalid MaxPoolSize.
			var port = Assert.Throws<MelnoliaException>(() => b["port"] = "abc");
			Assert.Contains("port", port.Message);
			Assert.Throws<MelnoliaException>(() => new MelnoliaConnectionStringBuilder("Host=h;MaxPoolSize=lots"));
			// A rejected set leaves the key absent and leaves other keys such as Host as they
			// were.
			Assert.False(b.ContainsKey("SSL"));
			Assert.Equal("h", b.Host);
		}

		/// <summary>
		/// Keeps only the message of each warning, whichever overload posts it, so tests can count
		/// warnings; Dispose does nothing.
		/// </summary>
		private sealed class Warnings : IWarningListener
		{
			public readonly List<string> Messages = new List<string>();
			public void PostWarning(WarningCode code, int nativeErrorCode, string message) { Messages.Add(message); }
			public void PostWarning(string customCode, int nativeErrorCode, string message) { Messages.Add(message); }
			public void PostWarning(WarningCode code, int nativeErrorCode, string message, int rowNumber, int columnNumber) { Messages.Add(message); }
			public void PostWarning(string customCode, int nativeErrorCode, string message, int rowNumber, int columnNumber) { Messages.Add(message); }
			public void Dispose() { }
		}

		/// <summary>The singletons a connection's Open sets up (SConnection.InitializeSingletons).</summary>
		static ConverterTests()
		{
			DataConverter.Instance = VUtilityFactory.Instance.CreateDataConverter();
			TypeMetadataFactory.Instance = VUtilityFactory.Instance.CreateTypeMetadataFactory();
			TypeUtilities.Instance = VUtilityFactory.Instance.CreateTypeUtilities();
		}

		/// <summary>
		/// App marks metadata as application-side and Wire as wire-side, and the order in which the
		/// two are passed to Convert picks the direction.
		/// </summary>
		private static TypeMetadata App(SqlType type)
		{
			return TypeMetadataFactory.CreateTypeMetadata(type, TypeMetadata.SourceType.Application);
		}

		private static TypeMetadata Wire(SqlType type)
		{
			return TypeMetadataFactory.CreateTypeMetadata(type, TypeMetadata.SourceType.Wire);
		}

		/// <summary>
		/// When no listener is given, a new Warnings is passed, so DataConverter never gets null
		/// and the warnings are thrown away.
		/// </summary>
		private static object Convert(object value, TypeMetadata from, TypeMetadata to, IWarningListener warnings = null)
		{
			return DataConverter.Convert(value, from, to, warnings ?? new Warnings());
		}

		[Fact]
		public void ConvertsBetweenNumbersTextAndDates()
		{
			Assert.Equal(42L, Convert("42", Wire(SqlType.VarChar), App(SqlType.BigInt)));
			// Text in exponent form is accepted for an integer target: "1E3" becomes 1000.
			Assert.Equal(1000L, Convert("1E3", Wire(SqlType.VarChar), App(SqlType.BigInt)));
			Assert.Equal(7, Convert(7L, Wire(SqlType.BigInt), App(SqlType.Integer)));
			Assert.Equal(1.5f, Convert(1.5, Wire(SqlType.Double), App(SqlType.Real)));
			Assert.Equal(2.5, Convert(2.5f, App(SqlType.Real), Wire(SqlType.Double)));
			Assert.Equal(2.5, Convert(2.5, Wire(SqlType.Double), App(SqlType.Float)));
			// Precision 10 and scale 2 hold 3.25 without loss, whereas a Decimal with default
			// metadata rejects the same text in the next test.
			TypeMetadata numeric = Wire(SqlType.Decimal);
			numeric.Precision = 10;
			numeric.Scale = 2;
			Assert.Equal(3.25m, Convert("3.25", App(SqlType.VarChar), numeric));
			// A true bit becomes the text "1", not "True".
			Assert.Equal("1", Convert(true, Wire(SqlType.Bit), App(SqlType.VarChar)));
			Assert.Equal("-12", Convert(-12L, Wire(SqlType.BigInt), App(SqlType.VarChar)));
			Assert.Equal(new DateTime(2024, 2, 29), Convert("2024-02-29", App(SqlType.VarChar), Wire(SqlType.Type_Date)));
			Guid id = Guid.NewGuid();
			Assert.Equal(id, Convert(id.ToString(), App(SqlType.VarChar), Wire(SqlType.Guid)));
			Assert.Equal("abc", Convert("abc", App(SqlType.VarChar), Wire(SqlType.Char)));
			// DBNull converts to null even for a BigInt target.
			Assert.Null(Convert(DBNull.Value, App(SqlType.VarChar), Wire(SqlType.BigInt)));
			Assert.Equal(5L, DataConverter.ConvertToDefaultType(5L, Wire(SqlType.BigInt)));
		}

		[Fact]
		public void LostFractionWarnsWhenReadingAndFailsWhenBinding()
		{
			var warnings = new Warnings();
			// Reading "12.7" as BigInt drops the fraction to give 12 and posts exactly one
			// warning.
			Assert.Equal(12L, Convert("12.7", Wire(SqlType.VarChar), App(SqlType.BigInt), warnings));
			Assert.Single(warnings.Messages);

			// Binding the same text toward the wire throws with DIAG_STR_RIGHT_TRUNC_ERR instead.
			var bind = Assert.ThrowsAny<DSIException>(() => Convert("12.7", App(SqlType.VarChar), Wire(SqlType.BigInt)));
			Assert.Equal(ErrorCode.DIAG_STR_RIGHT_TRUNC_ERR, bind.ErrorCode);
			Assert.ThrowsAny<DSIException>(() => Convert("3.25", App(SqlType.VarChar), Wire(SqlType.Decimal)));

			// Interval text with more fraction digits than the precision (6): nonzero ones are lost.
			foreach (var interval in new[] { Tuple.Create(SqlType.Interval_Day_To_Second, "1 02:03:04."), Tuple.Create(SqlType.Interval_Hour_To_Second, "02:03:04."),
				Tuple.Create(SqlType.Interval_Minute_To_Second, "03:04."), Tuple.Create(SqlType.Interval_Second, "4.") })
			{
				// Cleared for each interval type so that Empty and Single count only this round's
				// warnings.
				warnings.Messages.Clear();
				// "12345600" has eight fraction digits, but the two past the sixth are zeros, so
				// nothing is lost; "1234567" has a nonzero seventh digit, which gives one warning
				// when reading and an exception when binding.
				Convert(interval.Item2 + "12345600", Wire(SqlType.VarChar), App(interval.Item1), warnings);
				Assert.Empty(warnings.Messages);
				Convert(interval.Item2 + "1234567", Wire(SqlType.VarChar), App(interval.Item1), warnings);
				Assert.Single(warnings.Messages);
				Assert.ThrowsAny<DSIException>(() => Convert(interval.Item2 + "1234567", App(SqlType.VarChar), Wire(interval.Item1)));
			}
		}

		[Fact]
		public void NumbersAsTextUseThePointWhateverTheCulture()
		{
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			// Under de-DE the comma is the decimal separator, but every conversion below must
			// still write and parse a point; finally puts back the thread's earlier culture.
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal("1.5", Convert(1.5, Wire(SqlType.Double), App(SqlType.VarChar)));
				Assert.Equal("2.5", Convert(2.5f, Wire(SqlType.Real), App(SqlType.VarChar)));
				TypeMetadata numeric = Wire(SqlType.Decimal);
				numeric.Precision = 10;
				numeric.Scale = 2;
				Assert.Equal("3.25", Convert(3.25m, numeric, App(SqlType.VarChar)));
				Assert.Equal(3.25m, Convert("3.25", App(SqlType.VarChar), numeric));
				Assert.Equal(4.5, Convert("4.5", App(SqlType.VarChar), Wire(SqlType.Double)));
				Assert.Equal(4.5f, Convert("4.5", App(SqlType.VarChar), Wire(SqlType.Real)));
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ConversionErrors()
		{
			// Text that can't be parsed throws FormatException and a value too large throws
			// OverflowException, not DSIException; a day-first date is rejected.
			Assert.Throws<FormatException>(() => Convert("abc", App(SqlType.VarChar), Wire(SqlType.BigInt)));
			Assert.Throws<OverflowException>(() => Convert("1E30", App(SqlType.VarChar), Wire(SqlType.BigInt)));
			Assert.Throws<FormatException>(() => Convert("29.02.2024", App(SqlType.VarChar), Wire(SqlType.Type_Date)));
			// 5000000000 is outside the int range, and any exception type is accepted here.
			Assert.ThrowsAny<Exception>(() => Convert(5000000000L, Wire(SqlType.BigInt), App(SqlType.Integer)));
			// No conversion between a date and a number.
			Assert.ThrowsAny<DSIException>(() => Convert(DateTime.Now, App(SqlType.Type_Date), Wire(SqlType.BigInt)));
		}
	}
}
