using System;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.FdiDtm
{
    /// <summary>
    /// Test hooks of the DTM: a test may see each entry point (DeviceModelConfiguration, DeviceModel) as it is
    /// created, hand in the container of an instance and point its data path elsewhere. Without a test the
    /// hooks do nothing: a new container per instance, the data path from the root path.
    /// </summary>
    internal static class DtmTestEnvironment
    {
        static DtmTestEnvironment()
        {
            Cleanup();
        }

        public static Action<DtmInstanceId, object> EntryPointCreated { get; set; }

        public static Func<DtmInstanceId, IServiceContainer> GetIoC { get; set; }

        public static Func<DtmInstanceId, string> GetDtmDataPath { get; set; }

        /// <summary>Restores the defaults (call between tests).</summary>
        public static void Cleanup()
        {
            EntryPointCreated = (id, entryPoint) => { };
            GetIoC = id => null;
            GetDtmDataPath = id => null;
        }
    }
}
