using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading.Tasks;
using System.Threading;
using CommunicationsLibrary;
using Xunit;

namespace Base.Tests
{
    public class CommunicationsTests
    {
        // One application's side of the link, as the suite's programs subclass it.
        class Side : BaseCommInterface
        {
            public readonly BlockingCollection<TransportData> Received = new BlockingCollection<TransportData>();
            public Side(string serverName, string clientName) : base(serverName, clientName, null, null) { }
            public override void AnnounceMessages(TransportData td) { Received.Add(td); }
            public bool Send(TransportData td) { return SendMessage(td); }
        }

        static bool WaitConnected(BaseCommInterface side)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (!side.IsClientConnected() && sw.ElapsedMilliseconds < 15000)
                Thread.Sleep(100);
            return side.IsClientConnected();
        }

        [Fact]
        public void MessageSentByOneSideIsAnnouncedByTheOther()
        {
            // The sides' BackgroundWorker never ends; without this, xunit's context would wait for it.
            SynchronizationContext.SetSynchronizationContext(null);
            string id = Guid.NewGuid().ToString("N");
            Side modal = new Side("Explorer_to_Modal" + id, "Modal_to_Explorer" + id);
            Side explorer = new Side("Modal_to_Explorer" + id, "Explorer_to_Modal" + id);
            Assert.True(WaitConnected(explorer));

            Assert.True(explorer.SharedPreferenceResetRequested());

            Assert.True(modal.Received.TryTake(out TransportData td, 15000));
            Assert.Equal(enRequestType.SharedPrefResetRequested, td.RequestType);
        }

        [Fact]
        public void SendingWithoutAPeerReportsNotSent()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            string id = Guid.NewGuid().ToString("N");
            Side lonely = new Side("Nobody_to_Modal" + id, "Modal_to_Nobody" + id);

            Assert.False(lonely.SharedPreferenceResetRequested());
        }

        [Fact]
        public void ServerTakesTheNextClientAfterTheListenerThrows()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            string name = "Explorer_to_Modal" + Guid.NewGuid().ToString("N");
            BlockingCollection<string> received = new BlockingCollection<string>();
            CommManagerServer server = new CommManagerServer(name, td =>
            {
                received.Add(td.Message);
                if (td.Message == "first")
                    throw new InvalidOperationException("listener failed");
            }, null);
            server.Start();

            foreach (string message in new[] { "first", "second" })
            {
                // Gives the server time to be listening again after the previous client.
                Thread.Sleep(1000);
                using (NamedPipeClientStream client = new NamedPipeClientStream(name))
                {
                    client.Connect(15000);
                    new StreamString(client).WriteString(TransportData.Serialize(new TransportData { Message = message }));
                    Assert.True(received.TryTake(out string got, 15000));
                    Assert.Equal(message, got);
                }
            }
        }

        [Fact]
        public void ClientStartedWhileTheServerListensKeepsCheckingTheLink()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            string name = "Modal_to_Explorer" + Guid.NewGuid().ToString("N");
            using (NamedPipeServerStream server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            {
                Task accepted = server.WaitForConnectionAsync();
                CommManagerClient client = new CommManagerClient(name, null);
                Assert.True(accepted.Wait(15000));

                // The status check sent on connecting, then the keep-alive checks every 2 s.
                StreamString link = new StreamString(server);
                Task<int> checks = Task.Run(() =>
                {
                    int n = 0;
                    while (n < 3 && TransportData.Deserialize(link.ReadString()).Message == CommStrings.STATUS_CHECK)
                        n++;
                    return n;
                });
                Assert.True(checks.Wait(15000));
                Assert.Equal(3, checks.Result);
            }
        }
    }
}
