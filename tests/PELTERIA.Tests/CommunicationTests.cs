using System;
using System.Collections;
using System.Threading;
using MelneBex.PELTERIA.CommunicationManager;
using MelneBex.PELTERIA.Shared;
using Xunit;

namespace MelneBex.PELTERIA.Tests
{
    /// <summary>MSMQ (Mono's RabbitMQ provider over a running rabbitmq-server).</summary>
    public class MessagingTests
    {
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
            public void MUPSyncNow(SyncParams p) { Received = p; Got.Set(); }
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
            engine.ToProcessor = new MessageDispatcher(SenderType.SDS, engine, true);
            engine.ToProcessor.AddCallBackMethod("ReceiveDataFromMWare", "ReceiveDataFromMWare");
            processor.ClearQueues();
            var actions = new Actions(null, null);
            try
            {
                actions.SyncNow(new ArrayList { "db1" }, new ArrayList { "joe" });
                Assert.True(engine.Got.WaitOne(15000));
                Assert.Equal("db1", engine.Received.DatabaseNamesList[0]);
                Assert.Equal("joe", engine.Received.PELTERIAUserNamesList[0]);
                Thread.Sleep(1500);
                Assert.True(actions.CheckConnection());     // the engine answered ConnectionEstablish

                IPCMessage reply = processor.Send(new IPCMessage { Action = "ReceiveDataFromMWare", Body = "joe" }, true);
                Assert.Equal("updates for joe", reply.Body);
            }
            finally
            {
                actions.CancelSync(true);
                actions.FinalizeMessageDispatcher();
                engineSide.Dispose();
                processor.Dispose();
                engine.ToProcessor.Dispose();
            }
        }
    }
}
