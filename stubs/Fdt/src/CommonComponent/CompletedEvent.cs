// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations.CompletedEvent:
// a one-way signal that something has completed.
namespace Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations
{
    using System.Threading;

    public sealed class CompletedEvent
    {
        private readonly ManualResetEvent _Event;

        public CompletedEvent(bool completed)
        {
            _Event = new ManualResetEvent(completed);
        }

        public bool IsCompleted => _Event.WaitOne(0);

        public void SetCompleted() => _Event.Set();

        /// <summary>True when completed within <paramref name="millisecondsTimeout"/>.</summary>
        public bool Wait(int millisecondsTimeout) => _Event.WaitOne(millisecondsTimeout);

        public void Wait() => _Event.WaitOne();
    }
}
