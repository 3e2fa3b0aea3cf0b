using LorraRex;
using System;
using System.IO;
using System.IO.Pipes;
using System.Timers;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace CommunicationsLibrary
{
	/// <summary>
	/// Delegate to recieve messages from the Server process.
	/// </summary>
	/// <param name="status"></param>
	public delegate void StatusChangedDelegate(enCommStatus status);

	/// <summary>
	/// Establish a connection as the client.  The main calling app will be the host.
	/// The Client will always start first.  It doesn't bring too much efficiency to have one over the other.
	/// So, we'll just have the main calling app be the base program and the child process will be the client.
	/// When the base program closes, we should disconnect cleanly.
	/// </summary>
	public class CommManagerClient
	{
		/// <summary>
		/// Sends messages to another application's pipe server; it reconnects on a timer and checks
		/// the link with periodic status messages.
		/// </summary>
		QUAVIREX_log _logger;

		NamedPipeClientStream client_pipe;
		StreamWriter client_writer;
		System.Timers.Timer lookForConnectionTimer;
		System.Timers.Timer connectionStillGoodTimer;
		XmlSerializer _serializer;

		StringWriter _tw;
		StatusChangedDelegate _scd;

		StreamString _ss;
		string _pipeName;

		enCommStatus _status;
		Task _connecting;
		public CommManagerClient(string pipeName, StatusChangedDelegate scd)
		{
			_pipeName = pipeName;
			_scd = scd;
			// The client stream is created once and is never recreated by this class.
			client_pipe = new NamedPipeClientStream(pipeName);
			connectionStillGoodTimer = new Timer();
			connectionStillGoodTimer.Interval = 2000;
			connectionStillGoodTimer.Elapsed += ConnectionStillGoodTimer_Elapsed;
			lookForConnectionTimer = new Timer();
			lookForConnectionTimer.Interval = 2000;
			lookForConnectionTimer.Elapsed += LookForConnectionTimer_Elapsed;
			lookForConnectionTimer.Start();
			_serializer = new XmlSerializer(typeof(TransportData));
			_tw = new StringWriter();
			_ss = new StreamString(client_pipe);
			_status = enCommStatus.Disconnected;
			// The first connection attempt runs now instead of after the first 2 s tick.
			LookForConnectionTimer_Elapsed(this, null);
		}

		public QUAVIREX_log Logger
		{
			get
			{
				return _logger;
			}
			set
			{
				_logger = value;
			}
		}

		private void LookForConnectionTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// After connecting, polling for a connection gives way to the keep-alive timer.
			if (_status == enCommStatus.Connected)
			{
				lookForConnectionTimer.Stop();
				connectionStillGoodTimer.Start();
			}
			// One connection attempt at a time: on Unix a second, overlapping Connect also succeeds
			// (into the server's backlog) and replaces the handle that the server accepted.
			lock (client_pipe)
			{
				if (!client_pipe.IsConnected && (_connecting == null || _connecting.IsCompleted))
				{
					_connecting = new Task(LookForConnection);
					_connecting.Start();
				}
			}
		}

		private void ConnectionStillGoodTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			try
			{
				TransportData td = new TransportData();
				td.Message = CommStrings.STATUS_CHECK;
				string objectAsString = TransportData.Serialize(td);

				// Any write failure here counts as a broken link and restarts polling for a
				// connection.
				_ss.WriteString(objectAsString);
				if (client_writer == null)
				{
					client_writer = new StreamWriter(client_pipe);
				}
				client_writer.Flush();
			}
			catch (Exception exc)
			{
				exc.ToString();
				_status = enCommStatus.Disconnected;  //Take for granted that the disconnect has happened.
				connectionStillGoodTimer.Stop();
				lookForConnectionTimer.Start();
			}

		}

		/// <summary>
		/// Send a message to the Server process.
		/// 
		/// The problem is, if the client application is shutdown, when the Server recognizes the client is gone, it calls distroys the client and server.
		/// Fundamental problem when calling sendMesssages is that the connection with the server process has already been broken; because the client application is down.
		/// </summary>
		/// <param name="td"></param>
		public bool SendMessage(TransportData td)
		{
			// Returns false without attempting to connect, so a message sent while disconnected is
			// not sent.
			if (!client_pipe.IsConnected)
			{
				return false;
			}
			try
			{
				string objectAsString = TransportData.Serialize(td);
				_ss.WriteString(objectAsString);

				if (client_writer == null)
				{
					client_writer = new StreamWriter(client_pipe);
				}
				client_writer.Flush(); //flush the message immediately
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		public bool Connected()
		{
			if (client_pipe == null)
			{
				return false;
			}
			if (client_pipe.IsConnected)
			{
				return true;
			}
			// May start a background connection attempt, so the result reflects only the state at
			// the moment of the call.
			LookForConnectionTimer_Elapsed(this, null);
			return client_pipe.IsConnected;
		}

		private void LookForConnection()
		{
			try
			{
				// Waits at most 200 ms so that each timer tick stays short.
				client_pipe.Connect(200);
			}
			catch (Exception ex)
			{
				ex.ToString();
				if (_status != enCommStatus.ClientNotAvailable)
				{
					_status = enCommStatus.ClientNotAvailable;
				}

				return;
			}
			if (_status != enCommStatus.Connected)
			{
				_status = enCommStatus.Connected;
				TransportData td = new TransportData();
				td.Message = CommStrings.STATUS_CHECK;
				// The first message after connecting is always a status check, which the server
				// discards.
				SendMessage(td);
			}
		}

		/// <summary>
		/// Disconnect the client from the server.
		/// So, the client is disconnectting or client is disconnecting from the server
		/// </summary>
		public void Disconnect()
		{
			for (int i = 0; i < 5; i++)
			{
				if ((_status == enCommStatus.Disconnected) || (_status == enCommStatus.ClientNotAvailable))
				{
					break; //the connection is already closed...
				}

				// Each keep-alive write either succeeds or flips the status to Disconnected, which
				// ends the loop.
				ConnectionStillGoodTimer_Elapsed(this, null);
				System.Threading.Thread.Sleep(250);
			}
		}
	}
}
