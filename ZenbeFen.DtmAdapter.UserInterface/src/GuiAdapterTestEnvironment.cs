using System;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.DtmAdapter.UserInterface
{
    internal static class GuiAdapterTestEnvironment
    {
        /// <summary>
        /// The static constructor installs the no-op defaults so the hooks are never null before
        /// first use.
        /// </summary>
        static GuiAdapterTestEnvironment()
        {
            Cleanup();
        }

        /// <summary>
        ///   Gets or sets entry point creation callback.
        /// </summary>
        public static Action<DtmInstanceId, object> EntryPointCreated { get; set; }

        /// <summary>
        ///   Gets or sets IoC.
        /// </summary>
        public static Func<DtmInstanceId, IServiceContainer> GetIoC { get; set; }

        /// <summary>
        ///   Gets or sets DTM root path callback.
        /// </summary>
        public static Func<DtmInstanceId, string> GetDtmRootPath { get; set; }

        /// <summary>
        ///   Gets or sets DTM data path callback.
        /// </summary>
        public static Func<DtmInstanceId, string> GetDtmDataPath { get; set; }

        /// <summary>
        /// Restores the defaults: GetIoC returning null makes NewInstance build a new production
        /// container. Tests call this to undo their overrides.
        /// </summary>
        public static void Cleanup()
        {
            GetIoC = id => null;
            GetDtmRootPath = id => null;
            GetDtmDataPath = id => null;

            EntryPointCreated =  (id, configuration) => {};
        }
    }
}
