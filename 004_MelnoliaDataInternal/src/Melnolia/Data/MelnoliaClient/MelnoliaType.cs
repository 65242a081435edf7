namespace Melnolia.Data.MelnoliaClient
{
	/// <summary>
	/// Keeps track of the types in the Melnolia database that the implementation can support. Used in the
	/// <see cref="MelnoliaParameter"/> class.
	/// </summary>
	/// <seealso cref="MelnoliaParameter"/>
	public enum MelnoliaType
	{
		// Note that since the data provider is not necessarily bound to the Windows platform, its supported
		// type list should not be defined in terms of COM types. Although it may hence seem like it the types
		// enumerated here are generic.

		BigInt = -5,
		/// <summary>
		/// Values match the ODBC-style SqlType codes so they can be mapped across directly.
		/// </summary>
		Binary = -2,
		Bit = -7,
		Char = 1,
		Date = 91,
		DateTime = 9,
		Double = 8,
		Numeric = 2,
		Time = 92,
		/// <summary>
		/// The time-zone types add 1000 to their base code: Time 92 becomes 1092 and Timestamp 93
		/// becomes 1093.
		/// </summary>
		TimeTz = 1092,
		Timestamp = 93,
		TimestampTz = 1093,
		VarBinary = -3,
		VarChar = 12,
		/// <summary>
		/// The interval codes match SqlType's 101 to 113 one for one.
		/// </summary>
		IntervalYear = 101,
		IntervalMonth = 102,
		IntervalDay = 103,
		IntervalHour = 104,
		IntervalMinute = 105,
		IntervalSecond = 106,
		IntervalYearToMonth = 107,
		IntervalDayToHour = 108,
		IntervalDayToMinute = 109,
		IntervalDayToSecond = 110,
		IntervalHourToMinute = 111,
		IntervalHourToSecond = 112,
		IntervalMinuteToSecond = 113,
		LongVarChar = -1,
		LongVarBinary = -4,
		Guid = -11,
		/// <summary>
		/// No type given; the value decides the type (SQL_UNKNOWN_TYPE). The default of the enum.
		/// </summary>
		Undefined = 0
	}
}
