using System;
using System.Threading.Tasks;
using Fdt;
using Fdt.Deployment;
using Fdt.Dtm;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.Functions;
using Xunit;
using ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement;

namespace ZenbeFen.FdiDtm.UserInterface.Tests
{
    /// <summary>
    /// A root function (2-6) opened as a frame opens it: it hosts the DTM's embedded copy of itself (its id + 7000),
    /// shows it in its navigation as the active function with the embedded function's control, and offers the frame
    /// the embedded function's actions.
    /// </summary>
    public sealed class HostFunctionTests
    {
        /// <summary>
        /// Test helper: the embedded copy of function 3 (016's parametrization function is built on WPF and cannot load
        /// here): offers Apply, and its control is an object of its own.
        /// </summary>
        [DtmUserInterfaceFunction(7003)]
        public sealed class EmbeddedFunction : IUserInterfaceFunction
        {
            public static readonly object Control = new object();

            public string DtmSystemGuiLabel { get; set; }

            public IAsyncResult BeginInitialize(IUserInterfaceFunctionComponent component, ProgressCallback progress, AsyncCallback callback, object asyncState)
            {
                component.Function.SetStandardActions(new FdtList<StandardActionItem> { new StandardActionItem(true, StandardActionId.Apply) });
                var done = Task.FromResult(asyncState);
                callback?.Invoke(done);
                return done;
            }

            public void EndInitialize(IAsyncResult asyncResult) { }
            public object CreateControl() => Control;
            public void ControlLoaded() { }
            public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
            {
                var done = Task.FromResult(asyncState);
                callback?.Invoke(done);
                return done;
            }
            public void EndClose(IAsyncResult asyncResult) { }
            public void InvokeStandardAction(StandardActionId action) { }
            public void InvokeCustomAction(int actionId) { }
            public void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation) { }
        }

        [Fact]
        public void ARootFunctionShowsItsEmbeddedFunction()
        {
            using (var host = new DtmHost())
            {
                var viewModel = UiFunctionTests.OpenAndInitialize(host, 3, Guid.NewGuid(), out var function);

                var hostFunction = Assert.IsType<HostFunctionViewModel>(viewModel);
                Assert.Equal(UiControlType.DocumentTarget, function.ControlType);
                var embedded = Assert.Single(hostFunction.EmbeddedFunctions);
                Assert.Same(embedded, hostFunction.ActiveFunction);
                Assert.Equal((7003, hostFunction.Instance.Function.Label), (embedded.FunctionId, embedded.Label));
                Assert.Same(EmbeddedFunction.Control, embedded.Control);
                Assert.Equal(StandardActionId.Apply, Assert.Single(function.StandardActionItems).ActionId);
            }
        }
    }
}
