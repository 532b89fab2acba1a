/*
 * Integration tests that check three outward channels end to end against a live peer: dispatchers
 * talking over a message queue, the HTTP manager talking to a sync server whose admin port sets up
 * accounts, and the mail manager sending to a one-session SMTP listener. Each test makes its own
 * fixtures, such as a fresh random account name or a port the system picks, so it does not depend
 * on what earlier runs left. In the messaging test one Engine object sits behind every dispatcher,
 * and all of them are released in a finally block even when an assertion fails.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.ConfigurationManager.MUP;
using MelneBex.PELTERIA.Shared;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>MSMQ (Mono's RabbitMQ provider over a running rabbitmq-server).</summary>
    public class MessagingTests
    {
        /// <summary>
        /// Runs before the first MessagingTests instance is made, so before any dispatcher exists.
        /// The provider variable is set only when absent, so a value already in the environment
        /// wins.
        /// </summary>
        static MessagingTests()
        {
            if (Environment.GetEnvironmentVariable("MONO_MESSAGING_PROVIDER") == null)
                Environment.SetEnvironmentVariable("MONO_MESSAGING_PROVIDER",
                    "Mono.Messaging.RabbitMQ.RabbitMQMessagingProvider,Mono.Messaging.RabbitMQ");
        }

        public class Engine
        {
            public SyncParams Received;
            public MessageDispatcher ToProcessor;
            public readonly ManualResetEvent Got = new ManualResetEvent(false);
            /// <summary>
            /// Received is stored before Got is set, so when the test thread wakes from WaitOne it
            /// already sees the parameters.
            /// </summary>
            public void MUPSyncNow(SyncParams p) { Received = p; Got.Set(); }
            /// <summary>
            /// Replies through the SDS dispatcher and copies the incoming MessageID into the reply.
            /// For data "joe" the body is "updates for joe".
            /// </summary>
            public void ReceiveDataFromMWare(object data, object messageID)
            {
                ToProcessor.SendBack(new IPCMessage { Body = "updates for " + data, MessageID = (string)messageID });
            }
        }

        [Fact]
        public void ConsoleSyncNowReachesTheEngineAndAReplyComesBackCorrelated()
        {
            var engine = new Engine();
            var engineSide = new MessageDispatcher(SenderType.SyncEngine, engine, true);
            engineSide.AddCallBackMethod("MUPSyncNow", "MUPSyncNow");
            engineSide.ClearQueues();
            var processor = new MessageDispatcher(SenderType.SDP, engine, true);
            // A third dispatcher, of type SDS, has ReceiveDataFromMWare registered, and the engine
            // also sends its reply back through it.
            engine.ToProcessor = new MessageDispatcher(SenderType.SDS, engine, true);
            engine.ToProcessor.AddCallBackMethod("ReceiveDataFromMWare", "ReceiveDataFromMWare");
            processor.ClearQueues();
            var actions = new Actions(null, null);
            try
            {
                actions.SyncNow(new ArrayList { "db1" }, new ArrayList { "joe" });
                // WaitOne returns false after 15 seconds without a call, so the assertion fails
                // instead of hanging the test.
                Assert.True(engine.Got.WaitOne(15000));
                Assert.Equal("db1", engine.Received.DatabaseNamesList[0]);
                Assert.Equal("joe", engine.Received.PELTERIAUserNamesList[0]);
                Thread.Sleep(1500);
                Assert.True(actions.CheckConnection());     // the engine answered ConnectionEstablish

                // The returned message is the engine's answer built from the request body, so
                // "joe" gives "updates for joe".
                IPCMessage reply = processor.Send(new IPCMessage { Action = "ReceiveDataFromMWare", Body = "joe" }, true);
                Assert.Equal("updates for joe", reply.Body);
            }
            finally
            {
                // Sync is cancelled and Actions finalized before the three test dispatchers are
                // disposed. Because this runs in finally, it also happens after a failed
                // assertion.
                actions.CancelSync(true);
                actions.FinalizeMessageDispatcher();
                engineSide.Dispose();
                processor.Dispose();
                engine.ToProcessor.Dispose();
            }
        }
    }

    /// <summary>PELTERIAHttpManager against the PELTERIA server stand-in (stubs/PELTERIAServer, running on 127.0.0.1:443).</summary>
    public class PELTERIAServerTests
    {
        const string Server = "https://mware.example/ws2007/";
        readonly PELTERIAHttpManager http = new PELTERIAHttpManager();

        /// <summary>
        /// With json null it sends a GET to path and returns the body. Otherwise UploadString POSTs
        /// the json, its default method, and returns the answer.
        /// </summary>
        static string Admin(string path, string json)
        {
            using (var wc = new WebClient())
            {
                wc.Headers[HttpRequestHeader.ContentType] = "application/json";
                return json == null ? wc.DownloadString("http://127.0.0.1:8444" + path) : wc.UploadString("http://127.0.0.1:8444" + path, json);
            }
        }

        /// <summary>
        /// The name is "p4-" plus the first ten of the 32 hex digits of a new Guid, for example
        /// "p4-3f9a0c12be". Each test therefore works on an account that no other test has touched;
        /// every account gets password "pw1".
        /// </summary>
        static string NewAccount()
        {
            string user = "p4-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Admin("/accounts", "{\"userName\":\"" + user + "\",\"password\":\"pw1\"}");
            return user;
        }

        [Fact]
        public void LoginTestAcceptsTheRightPasswordAndRefusesAWrongOne()
        {
            string user = NewAccount();
            Assert.True(http.TestLoginRequest(Server, user, "pw1"));
            Assert.Throws<AuthorizationFailedException>(() => http.TestLoginRequest(Server, user, "wrong"));
        }

        [Fact]
        public void UnpaidAccountIsExpiredAndMaySendNoData()
        {
            string user = NewAccount();
            // A newly created account is never set Active, so it is expected to exist but be
            // Expired.
            DTOAccountStatusResponse status = http.AccountStatusRequest(Server, user, "pw1");
            Assert.True(status.IsAccountExistOnServer);
            Assert.Equal(AccountTypeStatus.Expired, status.PELTERIAAccountTypeStatus);
            // Sending data for an expired account is expected to throw, not return false, and the
            // exception carries the user name.
            var ex = Assert.Throws<SubscriptionExpiredException>(() =>
                http.SendJsonDataToMWare(Server + "api/v2/sync/update?connectionType=PLUGIN", user, "pw1", "{\"contacts\":[]}"));
            Assert.Equal(user, ex.UserName);
        }

        [Fact]
        public void ActiveAccountSendsAChunkAndReceivesTheHandheldUpdates()
        {
            string user = NewAccount();
            // The account is made Active, and one pending contact, c9 with bbid 7, is queued for
            // it on the server.
            Admin("/accounts/" + user + "/status", "{\"status\":\"Active\"}");
            Admin("/accounts/" + user + "/pending", "{\"contacts\":[{\"id\":\"c9\",\"bbid\":7,\"lastName\":\"Hand\"}]}");

            Assert.True(http.SendJsonDataToMWare(Server + "api/v2/sync/update?connectionType=PLUGIN", user, "pw1",
                "{\"contacts\":[{\"id\":\"c1\",\"lastName\":\"Desk\"}]}"));
            Assert.Contains("\"contacts\": 1", Admin("/accounts/" + user, null));

            string updates = http.ReceiveJsonDataFromMWare(Server, user, "pw1", "{\"contacts\":[]}");
            Assert.Contains("Hand", updates);
            // The request now names the same c9 and bbid 7 pair that was queued.
            updates = http.ReceiveJsonDataFromMWare(Server, user, "pw1", "{\"contacts\":[{\"id\":\"c9\",\"bbid\":7}]}");
            Assert.DoesNotContain("Hand", updates);     // acknowledged: no longer pending
        }
    }

    public class MailTests
    {
        /// <summary>Accepts one SMTP session on a free local port and keeps what it was sent.</summary>
        static string ReceiveOneMail(TcpListener listener)
        {
            // Speaks just enough SMTP for one message: 220 as greeting, 354 to DATA, 250 when a
            // lone "." ends the data, 221 to QUIT and 250 to any other command. Every line read,
            // body lines included, goes into the result, so tests can search both commands and
            // message text.
            using (TcpClient client = listener.AcceptTcpClient())
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                var received = new StringBuilder();
                writer.WriteLine("220 localhost");
                string line;
                bool inData = false;
                while ((line = reader.ReadLine()) != null)
                {
                    received.AppendLine(line);
                    // While data is being read, no line is treated as a command, so a body line
                    // beginning with "QUIT" does not end the session.
                    if (inData) { if (line == ".") { inData = false; writer.WriteLine("250 queued"); } continue; }
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "DATA") { inData = true; writer.WriteLine("354 go on"); }
                    else if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                    else writer.WriteLine("250 OK");
                }
                return received.ToString();
            }
        }

        [Fact]
        public void TestMailArrivesFromTheSenderWithItsSubject()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint after
            // Start.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            string received = null;
            // received is written on the server thread and read only after Join returns, so the
            // test sees the finished transcript.
            var server = new Thread(() => received = ReceiveOneMail(listener));
            server.Start();

            // The asserts below expect the test mail to go from and to the single address given
            // here, with the text passed in these settings in its body.
            var settings = new EMailSettings("127.0.0.1", port.ToString(), "", "", "PELTERIA Admin", "admin@example.com", 20, false, false,
                "", "", "Test connection from PELTERIA", "", false, "", "", "", "", "", "", "", "", "", "", EmailProviderType.SMTP, new Token());
            new PELTERIAMailManager().TestMailServer(settings);
            // Join gives up after 10 seconds if the session never reaches QUIT or a closed
            // connection, and the test then fails.
            Assert.True(server.Join(10000));
            listener.Stop();

            Assert.Contains("MAIL FROM:<admin@example.com>", received);
            Assert.Contains("RCPT TO:<admin@example.com>", received);
            Assert.Contains("Subject: PELTERIA test e-mail", received);
            Assert.Contains("Test connection from PELTERIA", received);
        }
    }
}
