// Stand-in for the mail server behind 004's Email dialog (the viewer's settings MailServer/MailPort
// point here). A plain SMTP receiver on 127.0.0.1: it answers HELO/EHLO, MAIL FROM, RCPT TO, DATA,
// RSET, NOOP and QUIT, keeps every message it receives (sender, recipients, raw text) and, when
// given a folder, writes each one there as NNNN.eml.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpServer
{
    public class SmtpServer : IDisposable
    {
        public class Message
        {
            public string From;
            public List<string> To = new List<string>();
            public string Data;
        }

        private readonly TcpListener _listener;
        private readonly string _folder;
        private readonly List<Message> _messages = new List<Message>();

        public SmtpServer(int port, string folder = null)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _folder = folder;
        }

        public List<Message> Messages
        {
            get { lock (_messages) return new List<Message>(_messages); }
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                new Thread(() => Session(client)) { IsBackground = true }.Start();
            }
        }

        private void Session(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 localhost SMTP stand-in");
                var message = new Message();
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                    switch (verb)
                    {
                        case "EHLO":
                            writer.WriteLine("250-localhost");
                            writer.WriteLine("250 8BITMIME");
                            break;
                        case "HELO":
                        case "NOOP":
                            writer.WriteLine("250 OK");
                            break;
                        case "MAIL":
                            message = new Message { From = Address(line) };
                            writer.WriteLine("250 OK");
                            break;
                        case "RCPT":
                            message.To.Add(Address(line));
                            writer.WriteLine("250 OK");
                            break;
                        case "RSET":
                            message = new Message();
                            writer.WriteLine("250 OK");
                            break;
                        case "DATA":
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            var data = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                            {
                                data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                            }
                            message.Data = data.ToString();
                            Keep(message);
                            message = new Message();
                            writer.WriteLine("250 OK: queued");
                            break;
                        case "QUIT":
                            writer.WriteLine("221 Bye");
                            return;
                        default:
                            writer.WriteLine("502 Command not implemented");
                            break;
                    }
                }
            }
        }

        private static string Address(string line)
        {
            int start = line.IndexOf('<'), end = line.IndexOf('>');
            return (start >= 0 && end > start) ? line.Substring(start + 1, end - start - 1) : line.Substring(line.IndexOf(':') + 1).Trim();
        }

        private void Keep(Message message)
        {
            int count;
            lock (_messages)
            {
                _messages.Add(message);
                count = _messages.Count;
            }
            if (_folder != null)
            {
                Directory.CreateDirectory(_folder);
                File.WriteAllText(Path.Combine(_folder, $"{count:D4}.eml"), message.Data);
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        /// <summary>
        /// SmtpServer.exe [--port 2525] [--folder DIR]: receives until Enter.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = 2525;
            string folder = "mail";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--folder") folder = args[i + 1];
            }
            using (var server = new SmtpServer(port, folder))
            {
                server.Start();
                Console.WriteLine($"SMTP stand-in on 127.0.0.1:{port}, messages into {Path.GetFullPath(folder)} (Enter ends)");
                Console.ReadLine();
            }
        }
    }
}
