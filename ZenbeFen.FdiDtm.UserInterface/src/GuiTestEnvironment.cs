/*
 * Holds process-wide delegate hooks that test code can replace to observe function creation,
 * initialization and closing, or to supply a container, data path and options. Cleanup restores
 * every hook to a default that either does nothing or returns null.
 */
using System;
using System.Collections.Generic;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.FdiDtm.UserInterface
{
    internal static class GuiTestEnvironment
    {
        /// <summary>
        /// The static constructor runs Cleanup once before first use, so callers can invoke any
        /// hook without a null check unless a hook is later set to null.
        /// </summary>
        static GuiTestEnvironment()
        {
            Cleanup();
        }

        public static Action<IUserInterfaceFunction> FunctionCreated { get; set; }
        public static Action<IUserInterfaceFunction> FunctionClosed { get; set; }

        public static Action<GuiFunctionViewModel, DtmFunctionInitializeEventMessage> BeforeFunctionInitialized { get; set; }
        public static Action<GuiFunctionViewModel> FunctionInitialized { get; set; }

        public static Func<IUserInterfaceFunction, IServiceContainer> GetIoC { get; set; }
        public static Func<IUserInterfaceFunctionComponent, string> GetDtmDataPath { get; set; }
        public static Func<Dictionary<string, string>> GetDtmOptions { get; set; }

        public static Action<EmbeddedFunctionViewModel, Guid> EmbeddedFunctionCloseMeRequest { get; set; }

        /// <summary>
        /// Calling Cleanup after a test restores the defaults, so hooks set by one test do not leak
        /// into the next.
        /// </summary>
        public static void Cleanup()
        {
            GetIoC = id => null;
            GetDtmDataPath = c => null;
            FunctionCreated = viewModel => { };
            FunctionClosed = viewModel => { };
            BeforeFunctionInitialized = (viewModel, initMessage) => { };
            FunctionInitialized = viewModel => { };

            GetDtmOptions = () => null;
            
            EmbeddedFunctionCloseMeRequest = (embeddedFunctionViewModel,invokeId) => { };
        }
    }
}
