/*
 * Holds shared sentinel numbers and string keys for this layer; the negative values mark all data,
 * an unknown row count, or a missing or unknown row or column.
 */
using System.Runtime.InteropServices;
namespace Melnolia.Data.Internal.DotNetDSI
{
	[ComVisible(false)]
	public static class Constants
	{
		public const long RETRIEVE_ALL_DATA				= -1;
		public const long ROW_COUNT_UNKNOWN			    = -1;
		public const long NO_ROW_NUMBER					= -1;
		/// <summary>
		/// Unknown uses -2 rather than -1 so it stays distinct from "no row number".
		/// </summary>
		public const long ROW_NUMBER_UNKNOWN			= -2;
		public const long NO_COLUMN_NUMBER				= -1;
		public const long COLUMN_NUMBER_UNKNOWN			= -2;
		public const string CONN_SETTING_INDICATOR		= "?";
		public const ushort UDT_STANDARD_SQL_TYPE			= 0;
		/* Strings */
		public const string LANGUAGE_EN				= "en";
		public const string CONNECTION_LOCALE_KEY	= "LOCALE";
	};
}
