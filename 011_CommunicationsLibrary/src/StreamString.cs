using System;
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
		/// <summary>
		/// Pipes on Unix (Mono) support only byte mode, so messages are ended with a 0 byte there.
		/// </summary>
		internal static readonly bool UnixPipes = Environment.OSVersion.Platform == PlatformID.Unix;

		public StreamString(Stream ioStream)
		{
			this.ioStream = ioStream;
			streamEncoding = new UnicodeEncoding();
		}

		public string ReadString()
		{
			MemoryStream received = new MemoryStream();
			// Unix pipes have no message mode: there a message is read byte by byte up to the 0
			// byte that WriteString ends it with, and no byte at all means the peer has gone.
			if (UnixPipes)
			{
				int b;
				while ((b = ioStream.ReadByte()) > 0)
				{
					received.WriteByte((byte)b);
				}
				if (b < 0)
				{
					// Closing lets the server's loop see the pipe as disconnected and restart.
					ioStream.Close();
				}
				return Encoding.UTF8.GetString(received.ToArray());
			}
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
			byte[] outBuffer = Encoding.UTF8.GetBytes(UnixPipes ? outString + "\0" : outString);
			ioStream.Write(outBuffer, 0, outBuffer.Length);
			ioStream.Flush();
		}
	}
}
