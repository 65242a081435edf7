/*
 * Packs and unpacks protocol versions, with the major number in the upper 16 bits and the minor
 * number in the lower 16, and encodes strings to UTF-8 or Latin-1 bytes.
 */
using System.Text;

namespace Melnolia.Data.Internal.Util
{
	/// <summary>
	/// Class <c>ProtocolUtils</c> Utility functions for handling the Melnolia protocol specifics.
	/// </summary>
	internal static class ProtocolUtils
	{
		public static string CURRENT_PROTOCOL_VERSION = "3.8";
		/// <summary>
		/// Writes no byte-order mark and throws on invalid input such as an unpaired surrogate.
		/// </summary>
		private static readonly UTF8Encoding utf8 = new UTF8Encoding(false, true);
		private static readonly Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");

		public static short protocolMajorVersion(int version)
		{
			return (short) (version >> 16);
		}

		public static short protocolMinorVersion(int version)
		{
			return (short) (version & 0xffff);
		}

		public static int protocolStrToInt(string value)
		{
			string[] arr = value.Split('.');
			// "3.8" gives (3 << 16) | 8 = 196616, which the two version methods split back into 3
			// and 8. A single number such as "3" is returned unshifted, so it reads as major 0,
			// minor 3. Any parts after the second are ignored.
			return arr.Length == 1 ? int.Parse(arr[0]) : (int.Parse(arr[0]) << 16) | int.Parse(arr[1]);
		}

		public static byte[] EncodeUTF8(string str)
		{
			return utf8.GetBytes(str.ToCharArray());
		}

		public static byte[] EncodeLatin(string str)
		{
			return latin1.GetBytes(str.ToCharArray());
		}
	}
}
