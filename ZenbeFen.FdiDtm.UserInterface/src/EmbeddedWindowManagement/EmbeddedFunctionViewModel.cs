using System;
using Fdt;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using Fdt.Dtm.CommonComponent.UserInterface;
using Fdt.Dtm.Functions;
using Fdt.Frame;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;

namespace ZenbeFen.FdiDtm.UserInterface.EmbeddedWindowManagement
{
    /// <summary>
    /// A DTM function embedded in a host function: the FDT user interface function that runs it (as a frame would),
    /// its label and control, and the actions it offers, passed on to the host while it is the active one.
    /// </summary>
    internal sealed class EmbeddedFunctionViewModel : GuiViewModel
    {
        public EmbeddedFunctionViewModel(IGuiEnvironment env, int functionId, Guid instanceId, UserInterfaceFunction controlFunction, IFrame frame)
            : base(env)
        {
            FunctionId = functionId;
            InstanceId = instanceId;
            ControlFunction = controlFunction;
            Frame = frame;
        }

        /// <summary>Runs the embedded function, with the host's embedded function manager as its frame.</summary>
        public UserInterfaceFunction ControlFunction { get; }

        public IFrame Frame { get; }

        /// <summary>The open operation of the embedded function manager; a close waits for it.</summary>
        public ManualDtmOperation OpenOperation { get; set; }

        public string Label { get; private set; }

        /// <summary>The control the embedded function created (shown by the host).</summary>
        public object Control { get; private set; }

        public FdtList<StandardActionItem> StandardActions => ControlFunction.StandardActions.StandardActionItems;

        public FdtList<ApplicationSpecificActionItem> CustomActions => ControlFunction.CustomActions.ApplicationSpecificActionItems;

        public event EventHandler<FdtList<StandardActionItem>> StandardActionItemSetChanged;

        public event EventHandler<FdtList<ApplicationSpecificActionItem>> CustomActionsItemSetChanged;

        /// <summary>Raised with the instance id when the embedded function asks to be closed.</summary>
        public event EventHandler<Guid> CloseMeRequested;

        public void SetLabel(string label) => SetProperty(() => Label, label);

        public void SetControl(object control) => SetProperty(() => Control, control);

        /// <summary>Handed to the embedded function as its close-me request.</summary>
        public void CloseMeRequest() => CloseMeRequested?.Invoke(this, InstanceId);

        public void SubscribeControlFunctionEvents()
        {
            ControlFunction.StandardActions.StandardActionItemSetChanged += OnStandardActionItemSetChanged;
            ControlFunction.CustomActions.ApplicationSpecificActionItemSetChanged += OnApplicationSpecificActionItemSetChanged;
        }

        public void UnsubscribeControlFunctionEvents()
        {
            ControlFunction.StandardActions.StandardActionItemSetChanged -= OnStandardActionItemSetChanged;
            ControlFunction.CustomActions.ApplicationSpecificActionItemSetChanged -= OnApplicationSpecificActionItemSetChanged;
        }

        public override void Release()
        {
            UnsubscribeControlFunctionEvents();
            StandardActionItemSetChanged = null;
            CustomActionsItemSetChanged = null;
            CloseMeRequested = null;
            base.Release();
        }

        private void OnStandardActionItemSetChanged(object sender, FdtList<StandardActionItem> standardActions) => StandardActionItemSetChanged?.Invoke(this, standardActions);

        private void OnApplicationSpecificActionItemSetChanged(object sender, FdtList<ApplicationSpecificActionItem> customActions) => CustomActionsItemSetChanged?.Invoke(this, customActions);
    }
}
