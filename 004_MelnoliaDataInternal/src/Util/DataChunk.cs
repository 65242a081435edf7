/*
 * Holds a byte array together with a separately settable length value.
 */
namespace Melnolia.Data.Internal.Util
{
	internal class DataChunk
	{
		public byte[] Data { get; set; }

		public int Len { get; set; }
	}
}
