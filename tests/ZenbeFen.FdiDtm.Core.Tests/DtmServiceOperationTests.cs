/*
 * Each test gets a fresh container, environment and ReadService from the constructor and releases
 * them in Dispose. The tests start operations through the service and check three things: the
 * operation name built from service, group, instance and system tag; that a waiting group is held
 * back until a monitored group empties; and that a call listing the asynchronous Exec group
 * throws.
 */
using System;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Xunit;

namespace ZenbeFen.FdiDtm.Core.Tests
{
    /// <summary>021's DTM service base starting its operations on the operation controller.</summary>
    public sealed class DtmServiceOperationTests : IDisposable
    {
        /// <summary>
        /// Upper bound in milliseconds for waits that are expected to succeed.
        /// </summary>
        private const int Timeout = 5000;
        private static readonly DtmOperationExecutionGroup Comm = new DtmOperationExecutionGroup("Comm", DtmOperationExecutionType.Synchronous);
        private static readonly DtmOperationExecutionGroup Exec = new DtmOperationExecutionGroup("Exec", DtmOperationExecutionType.Asynchronous);

        private sealed class TestEnvironment : DtmServiceEnvironment
        {
            public TestEnvironment(IServiceContainer ioc) : base(ioc)
            {
                // A fresh system tag for each environment; it appears in operation names.
                DtmSystemTag = Guid.NewGuid();
            }
        }

        private sealed class ReadService : DtmService
        {
            public ReadService(IDtmServiceEnvironment env) : base(env)
            {
            }
        }

        private readonly TestEnvironment _Env;
        private readonly ReadService _Service;

        public DtmServiceOperationTests()
        {
            var ioc = new ServiceContainer();
            ioc.Register<DtmInstanceId>(new PerContainerLifetime());
            ioc.Register<ILocalizer, NullLocalizer>(new PerContainerLifetime());
            _Env = new TestEnvironment(ioc) { Logger = new NullLogger(), AsyncOperation = new DtmOperationManager(new NullLogger(), null) };
            _Service = new ReadService(_Env);
        }

        public void Dispose()
        {
            // The service is released before the environment it was built on.
            _Service.Release();
            _Env.Release();
        }

        [Fact]
        public void Start_NamesTheOperationAfterTheServiceGroupAndInstance()
        {
            // As the first operation started on this service, the expected name reads
            // Read-1-ReadService-Comm-DTM[instance]-SysTag[tag].
            var operation = _Service.Start("Read", Comm, context => { });

            Assert.Equal($"Read-1-ReadService-Comm-DTM[{_Env.InstanceId}]-SysTag[{_Env.DtmSystemTag}]", operation.Name);
        }

        [Fact]
        public void EnqueueWaitExecutionGroupEmptyOperation_HoldsTheWaitingGroupUntilTheMonitoredGroupIsEmpty()
        {
            var waiting = new DtmOperationExecutionGroup("Waiting", DtmOperationExecutionType.Sequentially);
            var monitored = new DtmOperationExecutionGroup("Monitored", DtmOperationExecutionType.Sequentially);
            // StartManual keeps busy running until SetCompleted, so monitored stays non-empty.
            var busy = _Service.StartManual("busy", monitored, context => { });

            _Service.EnqueueWaitExecutionGroupEmptyOperation(waiting, monitored);
            var after = _Service.Start("after", waiting, context => { });

            // after must still be pending 200 ms later, because monitored still holds busy.
            Assert.False(after.Wait(200));
            busy.SetCompleted();
            // Completing busy empties monitored, which releases waiting, so after runs within the
            // timeout.
            Assert.True(after.Wait(Timeout));
        }

        [Fact]
        public void EnqueueWaitExecutionGroupEmptyOperation_RefusesAParallelMonitoredGroup()
        {
            Assert.Throws<ArgumentException>(() => _Service.EnqueueWaitExecutionGroupEmptyOperation(Comm, Comm, Exec));
        }
    }
}
