using System.IO;

namespace Melnolia.Data.Internal.Util
{
	/// <summary>
	/// A stream given to COPY together with whether the driver owns it; an owned stream is closed
	/// once its data has been sent.
	/// </summary>
	internal class OwnedStream
	{
		public OwnedStream(Stream stream, bool own)
		{
			Stream = stream;
			Own = own;
		}

		/// <summary>
		/// The stream the COPY data is read from.
		/// </summary>
		public Stream Stream { get; private set; }

		/// <summary>
		/// Whether the driver closes the stream after sending it.
		/// </summary>
		public bool Own { get; private set; }
	}
}
