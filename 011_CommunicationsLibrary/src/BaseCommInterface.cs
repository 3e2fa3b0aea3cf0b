using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CommunicationsLibrary
{
	/// <summary>
	/// Base for one application's side of the link: it owns a pipe server that receives, a pipe
	/// client that sends, and a queue between the server and the subclass's AnnounceMessages.
	/// </summary>
	public abstract class BaseCommInterface
	{
		/// <summary>
		/// Passed as the command-line argument when a sibling is launched by InitiateConnection.
		/// </summary>
		public static string COM = "COM";
		protected LorraRex.QUAVIREX_log _logger;

		private CommManagerClient _client;
		private CommManagerServer _server;

		/// <summary>
		/// Filled by the server's reader and drained by the watcher, so it must stay a concurrent
		/// queue.
		/// </summary>
		private ConcurrentQueue<TransportData> _listMsgs;

		private BackgroundWorker _msgWatcher;
		protected RefreshLicenseDelegate _rld;
		protected ResetSharedPrefDelegate _rspd;
		/// <summary>
		/// The watcher starts before the server so that nothing enqueued by the server waits
		/// without a consumer.
		/// </summary>
		public BaseCommInterface(string serverName, string clientName, RefreshLicenseDelegate rld, ResetSharedPrefDelegate rspd)
		{
			_server = new CommManagerServer(serverName, OnMessageReceived, OnServerStatusChanged);
			_client = new CommManagerClient(clientName, OnClientStatusChanged);
			_rld = rld;
			_rspd = rspd;
			_listMsgs = new ConcurrentQueue<TransportData>();
			//setup a thread to process messages...
			_msgWatcher = new BackgroundWorker();
			_msgWatcher.DoWork += WatchForMessages;
			_msgWatcher.RunWorkerAsync();
			//Start the server so we'll be ready to receive messages...
			_server.Start();
		}

		private void OnServerStatusChanged(enCommStatus status)
		{
			//this really doesn't get called anymore...
		}

		/// <summary>
		/// Runs on the server's read loop; it only enqueues so that a slow handler never holds up
		/// reading from the pipe.
		/// </summary>
		private void OnMessageReceived(TransportData msg)
		{
			_listMsgs.Enqueue(msg);
		}

		private void OnClientStatusChanged(enCommStatus status)
		{
			//this really doesn't get called anymore...
		}
		/// <summary>
		/// Called on a separate task for every message, so calls can overlap and finish out of
		/// order.
		/// </summary>
		public abstract void AnnounceMessages(TransportData td);
		public bool SharedPreferenceResetRequested()
		{
			// Carries no text and an empty context; the request type alone identifies it.
			TransportData td = new TransportData(string.Empty, enRequestType.SharedPrefResetRequested, Guid.Empty);
			return SendMessage(td);
		}

		/// <summary>
		/// Checks the queue at regular intervals for new messages to process...
		/// If messages are detected, they are dispatched to a new task each
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void WatchForMessages(object sender, DoWorkEventArgs e)
		{
			// The loop never exits, so the watcher lives as long as the process.
			while (true)
			{
				if (_listMsgs.Count > 0)
				{
					//Get the item off the top of the queue...
					if (_listMsgs.TryDequeue(out TransportData td))
					{
						Task task = new Task(() =>
						{
							AnnounceMessages(td);
						});
						task.Start();
					}
				}
				else
				{
					// With an empty queue a new message can wait up to 500 ms before it is
					// dispatched.
					Thread.Sleep(500);
				}
			}
		}

		/// <summary>
		/// Sends the MessageServer message
		/// </summary>
		/// <param name="td"></param>
		protected bool SendMessage(TransportData td)
		{
			bool sent = false;
			// Returns false rather than throwing when there is no client.
			if (_client != null)
			{
				sent = _client.SendMessage(td);
			}
			return sent;
		}

		/// <summary>
		/// Determines whether or not the client is connected
		/// </summary>
		/// <returns></returns>
		public bool IsClientConnected()
		{
			return ((_client != null) && _client.Connected());
		}

		/// <summary>
		/// Disconnect the server client (child process)
		/// </summary>
		public void ClientDisconnected()
		{
			// Returns once the status reads closed or after five checks, about 1.25 s.
			_client.Disconnect();
		}

		/// <summary>
		/// See if the process is already running.  If it is not running then launch the process and establish the communications with the app
		/// </summary>
		/// <param name="process"></param>
		/// <param name="application"></param>
		/// <param name="applicationPath"></param>
		/// <returns></returns>
		protected virtual enCommRequestStatus InitiateConnection(string process, string application, LorraRex.QUAVIREX_log logger, string applicationPath = null)
		{
			// Launching happens only when no process with this name exists; a running instance
			// counts as success even if it is not yet connected.
			if (Process.GetProcessesByName(process).Length == 0) //The process isn't running yet...
			{
				ProcessStartInfo psi = new ProcessStartInfo();
				// UseShellExecute is false so FileName is started directly as an executable
				// together with its arguments.
				psi.Arguments = COM;
				psi.UseShellExecute = false;
				if (!string.IsNullOrEmpty(applicationPath))
				{
					psi.FileName = Path.Combine(applicationPath, application);
				}
				else
				{
					psi.FileName = application;
				}
				try
				{
					Process.Start(psi);
				}
				catch (Exception)
				{
					// A failed start is reported as not worth retrying, while a connection timeout
					// may be retried.
					return enCommRequestStatus.Failure_Retry_No;
				}

				//Wait until we have a connection...
				bool connected = false;
				// 40 polls at 500 ms give the 20 second timeout.
				for (int i = 0; i < 40; i++)
				{
					connected = IsClientConnected();
					if (connected)
					{
						break;
					}
					Thread.Sleep(500);
				}
				//20 seconds timeout expired
				if (!connected)
				{
					return enCommRequestStatus.Failure_Retry_OK;
				}
				// This delay is added after the pipe connects and before the first status check is
				// sent.
				Thread.Sleep(750); //Give the new app just a little more time...
				TransportData td = new TransportData();
				td.Message = CommStrings.STATUS_CHECK;
				SendMessage(td);
			}
			return enCommRequestStatus.Sucess;
		}

		/// <summary>
		/// The MainWindowTitle is not always available right away so we have to wait until it is
		/// </summary>
		/// <param name="process"></param>
		/// <returns></returns>
		protected enWaitForMainWindowStatus WaitForMainWindowTitle(Process process, LorraRex.QUAVIREX_log logger, int maxRetries = 100)
		{
			// Returns a status for each outcome instead of throwing, so callers can tell a null
			// process, a timeout, an exit and other errors apart.
			if (process == null)
			{
				return enWaitForMainWindowStatus.Failure_Null_Process;
			}
			try
			{
				int i = 0;
				// With the default of 100 retries at 100 ms the wait is about 10 seconds.
				while (string.IsNullOrWhiteSpace(process.MainWindowTitle) && (i < maxRetries))
				{
					i += 1;
					Thread.Sleep(100);
					process.Refresh();
				}
				if (i >= maxRetries)
				{
					return enWaitForMainWindowStatus.Failure_Timeout;
				}
			}
			catch (Exception ex)
			{
				// Tells an exited process apart from other errors by its message text.
				if (ex.Message.Contains("Process has exited"))
				{
					return enWaitForMainWindowStatus.Failure_Process_Exited;
				}
				return enWaitForMainWindowStatus.Failure_Exception;
			}
			return enWaitForMainWindowStatus.Success;
		}

		protected static string GetInstallPath(string appName)
		{
			// Both the native and the 32-bit registry views are searched, native first.
			string[] keyLocations = new string[]
									{
					"SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall",
					"SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall"
									};

			foreach (string keyLocation in keyLocations)
			{
				using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyLocation))
				{
					if (key != null)
					{
						foreach (string subkeyName in key.GetSubKeyNames())
						{
							using (Microsoft.Win32.RegistryKey subkey = key.OpenSubKey(subkeyName))
							{
								string displayName = subkey.GetValue("DisplayName") as string;
								// A substring match on DisplayName; the first matching entry wins
								// even if several contain appName.
								if (displayName != null && displayName.Contains(appName))
								{
									return subkey.GetValue("InstallLocation") as string;
								}
							}
						}
					}
				}
			}
			// An empty string, never null, means nothing matched, though a matching entry without
			// InstallLocation yields null.
			return string.Empty;
		}
	}
}
