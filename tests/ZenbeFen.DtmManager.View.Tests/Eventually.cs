using System;
using System.Threading;
using Xunit;

namespace ZenbeFen.DtmManager.View.Tests
{
    /// <summary>
    /// Waits for a command handler that runs on (async void, the services on a worker thread) to show its result.
    /// </summary>
    internal static class Eventually
    {
        public static void True(Func<bool> condition)
        {
            var end = DateTime.UtcNow.AddSeconds(10);
            while (!condition() && DateTime.UtcNow < end)
                Thread.Sleep(20);
            Assert.True(condition());
        }
    }
}
