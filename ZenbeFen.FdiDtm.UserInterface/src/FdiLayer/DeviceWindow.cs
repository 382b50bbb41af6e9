using System;
using System.Reflection;
using Fdi.Ui;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using ZenbeFen.FdiDtm.FunctionManagement;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
    /// <summary>
    /// A window the UI engine asked for (EDD window, dialog, action dialog) while the DTM function that shows it is
    /// being opened: the device window factory registers it with the <see cref="DeviceWindowManager"/>, the opened
    /// function takes it over and hands the engine its window (or the failure) through <see cref="SetHostWindow(IDeviceWindowBase)"/>.
    /// A function opened by the frame itself gets a window of its own, with no engine waiting for it.
    /// </summary>
    internal sealed class DeviceWindow
    {
        /// <summary>The engine's pending create operation (a ManualDtmOperation of the window interface asked for).</summary>
        private readonly DtmOperation _Context;

        public DeviceWindow(Guid windowId, UiEngineWindowType windowType, DtmOperation context, DtmFunctionInfo function,
            EditContext parentEditContext, UidLayoutSettings layoutSettings, IPendingActionControl pendingActionControl)
        {
            WindowId = windowId;
            WindowType = windowType;
            _Context = context;
            Function = function;
            ParentEditContext = parentEditContext;
            LayoutSettings = layoutSettings;
            PendingActionControl = pendingActionControl;
        }

        /// <summary>A window for a function the frame opened (not asked for by the UI engine).</summary>
        public DeviceWindow(DtmFunctionInfo function)
            : this(Guid.NewGuid(), UiEngineWindowType.Window, null, function, null, null, null)
        {
        }

        public Guid WindowId { get; }
        public UiEngineWindowType WindowType { get; }
        public DtmFunctionInfo Function { get; }
        public EditContext ParentEditContext { get; }
        public UidLayoutSettings LayoutSettings { get; }
        public IPendingActionControl PendingActionControl { get; }

        /// <summary>Completes the engine's create operation with the function's window.</summary>
        public void SetHostWindow(IDeviceWindowBase hostWindow)
        {
            if (_Context == null)
            {
                return;
            }

            try
            {
                _Context.GetType().GetMethod("SetResult").Invoke(_Context, new object[] { hostWindow });
            }
            catch (Exception e)
            {
                SetHostWindow(e is TargetInvocationException ? e.InnerException : e);
            }
        }

        /// <summary>Fails the engine's create operation with the exception that kept the window from opening.</summary>
        public void SetHostWindow(Exception exception)
        {
            _Context?.GetType().GetMethod("SetException", new[] { typeof(Exception) }).Invoke(_Context, new object[] { exception });
        }
    }
}
