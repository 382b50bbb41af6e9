/*
 * Holds static hooks that can override how a DTM instance gets its IoC container, root path, data
 * path and frame application information, and can observe entry-point creation. The static
 * constructor calls Cleanup, so every hook has a default before first use.
 */
using System;
using ZenbeFen.Infrastructure.LightInject;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.DtmAdapter.Core;
using ZenbeFen.DtmAdapter.BrinoLin.Components.DTMBusinessObject.Types;

namespace ZenbeFen.DtmAdapter
{
    internal static class DtmAdapterTestEnvironment
    {
        static DtmAdapterTestEnvironment()
        {
            Cleanup();
        }

        public static Action<DtmInstanceId, object> EntryPointCreated
        {
            get;
            set;
        }

        public static Func<DtmInstanceId, IServiceContainer> GetIoC
        {
            get;
            set;
        }

        public static Func<DtmInstanceId, string> GetDtmRootPath
        {
            get;
            set;
        }

        public static Func<DtmInstanceId, string> GetDtmDataPath
        {
            get;
            set;
        }

        public static Func<FrameApplicationInformation, FrameApplicationInformation> GetFrameApplicationInformation
        {
            get;
            set;
        }


        /// <summary>
        /// Resets every hook: lookups return null, the callback does nothing and frame information
        /// passes through unchanged; as the hooks are static, set values persist until this runs.
        /// </summary>
        public static void Cleanup()
        {
            GetIoC = id => null;
            GetDtmRootPath = id => null;
            GetDtmDataPath = id => null;
            EntryPointCreated = (id, configuration) => { };
            GetFrameApplicationInformation = frameApplicationInformation => frameApplicationInformation;
        }
    }
}
