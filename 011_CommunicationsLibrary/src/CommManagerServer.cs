using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Xml;
using System.Xml.Serialization;
using System.Threading.Tasks;
using LorraRex;

namespace CommunicationsLibrary
{
	public delegate void MessageReceivedDelegate(TransportData dto); //all is part of the TransportData;


	/// <summary>
	/// Receives messages on a single-instance message-mode pipe and restarts itself after each
	/// client leaves.
	/// </summary>
	public class CommManagerServer
	{
		NamedPipeServerStream server_pipe;
		string _pipeName;
		MessageReceivedDelegate _mrd;
		StatusChangedDelegate _scd;
		XmlSerializer _serializer;
		public CommManagerServer(string name, MessageReceivedDelegate mrd, StatusChangedDelegate scd)
		{
			_pipeName = name;
			_mrd = mrd;
			_scd = scd;
			_serializer = new XmlSerializer(typeof(TransportData));
		}

		public void Start()
		{
			StartServer();
		}

		private void StartServer()
		{
			Task.Factory.StartNew(new Action(() =>
			{
				try
				{
					// Only one instance is allowed, so a second server with the same name fails
					// here and server_pipe stays unchanged.
					server_pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 1, StreamString.UnixPipes ? PipeTransmissionMode.Byte : PipeTransmissionMode.Message, PipeOptions.Asynchronous);
				}
				catch (Exception ex)
				{
					ex.ToString();
				}
				if (server_pipe != null)
				{
					// The read loop runs on a task of its own: left on the I/O callback, it keeps
					// Mono from ending the process while it waits for a message.
					server_pipe.BeginWaitForConnection(result => Task.Run(() => WaitForConnectionAsyncCallback(result)), null);
				}
			}));
		}

		private void WaitForConnectionAsyncCallback(IAsyncResult result)
		{
			try
			{
				server_pipe.EndWaitForConnection(result);

				StreamReader ir = new StreamReader(server_pipe);
				// No XmlReader is opened on the pipe here: creating one reads ahead and swallows
				// whatever messages are already waiting.
				while (true)
				{
					// After the peer leaves, the pipe is closed and a new server instance is
					// created so another client can connect.
					if (!server_pipe.IsConnected)
					{
						server_pipe.Close();
						System.Threading.Thread.Sleep(100);
						StartServer();
						break;
					}
					StreamString ss = new StreamString(server_pipe);
					string tdas = ss.ReadString();
					TransportData msg = null;
					try
					{
						msg = TransportData.Deserialize(tdas);
					}
					catch (Exception ex)
					{
						ex.ToString();
						// Malformed XML is skipped and reading continues.
						continue;
					}
					//Confirm pulses are completely discarded.
					if (msg != null)
					{
						if (msg.Message != null && msg.Message.CompareTo(CommStrings.STATUS_CHECK) == 0)
						{
							// Keep-alive messages never reach the listener.
							continue;
						}
					}
					//send the message to the listener...
					_mrd?.Invoke(msg);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine($"Error: {ex.Message}", "Error in CommManagerServer.WaitForConnectionAsyncCallback");
				// The pipe allows one instance, so it is closed and a new server started, as when
				// the peer leaves; otherwise no later client could connect.
				server_pipe.Close();
				StartServer();
			}
		}
	}
}
