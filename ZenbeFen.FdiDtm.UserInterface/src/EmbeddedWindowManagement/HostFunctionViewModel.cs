/*
 * Hosts embedded functions inside one of the DTM's root GUI functions and routes the frame's
 * requests to them. On construction the view model registers itself in IoC as the
 * IHostFunctionControl. When offline content initializes, it asks the EmbeddedFunctionManager to
 * open the embedded copy of its own function. AddEmbeddedControl and RemoveEmbeddedControl keep
 * the EmbeddedFunctions list and ActiveFunction in step, and every change of the active function
 * is passed on to the manager. Standard and custom actions go to the active function's instance
 * id, and closing the host is handed to the manager.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using Fdt.Frame.Ui;
using ZenbeFen.FdiDtm.Core;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;

namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement
{
    /// <summary>
    /// The DTM's root functions (online and offline parametrization, diagnostic, process variables, maintenance):
    /// each hosts the DTM's hidden embedded copy of itself (its id plus the embedded-function offset, 7002-7006),
    /// opened through the <see cref="EmbeddedFunctionManager"/>, and the functions that one opens in turn. The
    /// navigation lists them; the frame's actions go to the active one.
    /// </summary>
    [DtmUserInterfaceFunction(2)]
    [DtmUserInterfaceFunction(3)]
    [DtmUserInterfaceFunction(4)]
    [DtmUserInterfaceFunction(5)]
    [DtmUserInterfaceFunction(6)]
    [DtmUserInterfaceFunctionControl(UiControlType.DocumentTarget)]
    internal sealed class HostFunctionViewModel : GuiFunctionViewModel, IHostFunctionControl
    {
        public HostFunctionViewModel()
        {
            // Any code that later resolves IHostFunctionControl from IoC gets this instance.
            IoC.RegisterInstance<IHostFunctionControl>(this);
        }

        public ObservableCollection<EmbeddedFunctionViewModel> EmbeddedFunctions { get; } = new ObservableCollection<EmbeddedFunctionViewModel>();

        public EmbeddedFunctionViewModel ActiveFunction { get; set; }

        public bool IsMenuOpen { get; set; }

        public override UiOperationMode OperationMode => UiOperationMode.OfflineOnlyForDeviceConcern;

        /// <summary>
        /// Resolved from IoC on every access; no reference to the manager is kept.
        /// </summary>
        private EmbeddedFunctionManager EmbeddedFunctionManager => IoC.GetInstance<EmbeddedFunctionManager>();

        public void SetIsMenuOpen(bool isMenuOpen) => SetProperty(() => IsMenuOpen, isMenuOpen);

        protected override IGuiFunctionView CreateControl()
        {
            return new HostFunctionView { DataContext = this };
        }

        /// <summary>Opens the embedded copy of this function.</summary>
        protected override void InitializeOfflineContent(ManualDtmOperation context)
        {
            IFrameUi frameUi = EmbeddedFunctionManager;
            // The id is the embedded-function offset plus this function's own FunctionId, and the
            // label is taken from the function instance.
            var function = new UiFunction(KnownFunction.IdOffset.EmbeddedFunction + FunctionId, Instance.Function.Label, true, true);
            // If EndOpenDtmUi throws, the error is logged and this host asks to be closed. The
            // finally block completes the initialize operation whether the open succeeded or
            // failed, so it is never left pending.
            frameUi.BeginOpenDtmUi(function, handle =>
            {
                try
                {
                    frameUi.EndOpenDtmUi(handle);
                }
                catch (Exception e)
                {
                    Logger.LogError(this, e, "Failed to open the embedded function {0}.", function.FunctionId);
                    SetClosingAndSendCloseRequest();
                }
                finally
                {
                    context.SetCompletedWithStateWorkaround();
                }
            }, null);
        }

        public void AddEmbeddedControl(EmbeddedFunctionViewModel embeddedFunction)
        {
            EmbeddedFunctions.Add(embeddedFunction);
            // Force makes the manager hear about the activation even if ActiveFunction already
            // refers to this object.
            ActivateFunction(embeddedFunction.InstanceId, true);
        }

        public void RemoveEmbeddedControl(EmbeddedFunctionViewModel embeddedFunction)
        {
            EmbeddedFunctions.Remove(embeddedFunction);
            // Only removing the active function moves the activation. The last remaining entry,
            // which is the most recently added, becomes active. With three functions A, B, C and C
            // active, removing C activates B. If the list becomes empty, null is set and passed to
            // the manager.
            if (ReferenceEquals(ActiveFunction, embeddedFunction))
            {
                var previous = EmbeddedFunctions.LastOrDefault();
                SetProperty(() => ActiveFunction, previous);
                EmbeddedFunctionManager.ActivateFunction(previous);
            }
        }

        /// <summary>Makes the embedded function with this instance id the active one (unless it already is and force is not set).</summary>
        public void ActivateFunction(Guid instanceId, bool force = false)
        {
            var embeddedFunction = EmbeddedFunctions.FirstOrDefault(function => function.InstanceId == instanceId);
            // An unknown instance id is ignored. Re-selecting the current function without force
            // changes nothing and does not notify the manager again.
            if (embeddedFunction == null || (!force && ReferenceEquals(ActiveFunction, embeddedFunction)))
            {
                return;
            }

            SetProperty(() => ActiveFunction, embeddedFunction);
            EmbeddedFunctionManager.ActivateFunction(embeddedFunction);
        }

        protected override void OnDtmStandardActionInvoked(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, StandardActionId action)
        {
            // The action is sent to the manager under the instance id of whichever function is
            // active at this moment.
            InvokeOnActiveFunction(context, active => EmbeddedFunctionManager.InvokeStandardAction(active.InstanceId, action));
        }

        protected override void OnDtmCustomActionInvoked(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken, int actionId)
        {
            InvokeOnActiveFunction(context, active => EmbeddedFunctionManager.InvokeCustomAction(active.InstanceId, actionId));
        }

        /// <summary>Closes the embedded functions, the most recently opened first.</summary>
        protected override void OnDtmFunctionClose(ManualDtmOperation context, IProgressConnector progressConnector)
        {
            // The operation context and progress connector are handed to the manager, which closes
            // the functions and completes the operation.
            EmbeddedFunctionManager.CloseAllEmbeddedFunctionsAsync(context, progressConnector);
        }

        private void InvokeOnActiveFunction(ManualDtmOperation context, Action<EmbeddedFunctionViewModel> invoke)
        {
            // ActiveFunction is read once into a local, so the null check and the invoke both see
            // the same function.
            var active = ActiveFunction;
            if (active == null)
            {
                // With no active function, the operation is cancelled with a message instead of
                // failing.
                context.SetCancelled("No embedded function is active.");
                return;
            }

            try
            {
                invoke(active);
                context.SetCompletedWithStateWorkaround();
            }
            catch (Exception e)
            {
                // Anything the invoke throws is reported through the operation rather than
                // propagated to the caller.
                context.SetException(e);
            }
        }
    }
}
