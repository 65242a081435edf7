namespace Melnolia.Data.Internal.Util
{
	/// <summary>
	/// The server's own type ids, as they stand in row and parameter descriptions and in the Bind
	/// OID array. RowData.reverseBytes names the same ids for the binary columns it reorders.
	/// </summary>
	internal static class MelnoliaTypes
	{
		public const int UNKNOWN = 0;
		public const int BOOL = 5;
		public const int INT8 = 6;
		public const int FLOAT8 = 7;
		public const int CHAR = 8;
		public const int VARCHAR = 9;
		public const int DATE = 10;
		public const int TIME = 11;
		public const int TIMESTAMP = 12;
		public const int TIMESTAMPTZ = 13;
		/// <summary>
		/// Day-to-second interval; its type modifier may narrow it to a year-month range.
		/// </summary>
		public const int INTERVAL = 14;
		public const int TIMETZ = 15;
		public const int NUMERIC = 16;
		public const int VARBINARY = 17;
		public const int UUID = 20;
		public const int INTERVALYM = 114;
		public const int LONGVARCHAR = 115;
		public const int LONGVARBINARY = 116;
		public const int BINARY = 117;
	}
}
