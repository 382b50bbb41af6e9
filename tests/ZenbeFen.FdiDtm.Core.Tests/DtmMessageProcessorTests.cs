/*
 * Sets up a DTM service environment with an operation manager and creates a message processor on a
 * sequential group. It registers a handler only for ReadMessage and a predicate that accepts one
 * instance. It then enqueues three messages and checks that only that instance was handled.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Xunit;

namespace ZenbeFen.FdiDtm.Core.Tests
{
    public sealed class DtmMessageProcessorTests
    {
        private class Message { }
        private sealed class ReadMessage : Message { }
        private sealed class WriteMessage : Message { }

        private sealed class TestEnvironment : DtmServiceEnvironment
        {
            public TestEnvironment(IServiceContainer ioc) : base(ioc) { }
        }

        [Fact]
        public void EnqueueMessageList_RunsTheHandlerOfEachRegisteredMessageTypeThatThePredicateAccepts()
        {
            var ioc = new ServiceContainer();
            ioc.Register<DtmInstanceId>(new PerContainerLifetime());
            var env = new TestEnvironment(ioc) { Logger = new NullLogger(), AsyncOperation = new DtmOperationManager(new NullLogger(), null) };
            var processor = new DtmMessageProcessor<Message>(env, new DtmOperationExecutionGroup("Messages", DtmOperationExecutionType.Sequentially));
            var handled = new List<Message>();
            // Counts down once, from the handler; the other ReadMessage is refused by the
            // predicate, and WriteMessage has no handler.
            var done = new CountdownEvent(1);
            processor.RegisterMessageHandler<ReadMessage>((message, context, token) => { handled.Add(message); context.SetCompleted(); done.Signal(); });
            var accepted = new ReadMessage();
            processor.CanExecutePredicateFunction = message => message == accepted;

            processor.EnqueueMessageList(new Message[] { new WriteMessage(), new ReadMessage(), accepted });

            Assert.True(done.Wait(5000));
            // Lets the queued operations finish, so handled is not read while the processor is
            // still working.
            env.AsyncOperation.WaitAll();
            Assert.Equal(new Message[] { accepted }, handled);
            // WriteMessage has no registered handler, so a list containing it is not fully
            // registered.
            Assert.False(processor.AreAllMessagesRegistered(new Message[] { accepted, new WriteMessage() }));
            env.Release();
        }
    }
}
