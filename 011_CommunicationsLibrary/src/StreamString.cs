using System.IO;
using System.IO.Pipes;
using System.Text;

namespace CommunicationsLibrary
{
	/// <summary>
	/// Writes and reads whole strings as single pipe messages encoded as UTF-8.
	/// </summary>
	public class StreamString
	{
		private Stream ioStream;
		/// <summary>
		/// This encoding is never used; both read and write use UTF-8.
		/// </summary>
		private UnicodeEncoding streamEncoding;

		public StreamString(Stream ioStream)
		{
			this.ioStream = ioStream;
			streamEncoding = new UnicodeEncoding();
		}

		public string ReadString()
		{
			MemoryStream received = new MemoryStream();
			// Reads in 5-byte chunks until the message is complete, so one message can span many
			// reads.
			byte[] inStream = new byte[5];

			do
			{
				int bytesRead = ioStream.Read(inStream, 0, inStream.Length);
				received.Write(inStream, 0, bytesRead);
			} while (!(ioStream as NamedPipeServerStream).IsMessageComplete);
			return Encoding.UTF8.GetString(received.ToArray());
		}

		public void WriteString(string outString)
		{
			byte[] outBuffer = Encoding.UTF8.GetBytes(outString);
			ioStream.Write(outBuffer, 0, outBuffer.Length);
			ioStream.Flush();
		}
	}
}
