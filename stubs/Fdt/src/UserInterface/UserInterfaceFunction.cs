// Stands in for: FDT Common Components, Fdt.Dtm.CommonComponent.UserInterface.UserInterfaceFunction (the object a
// frame creates to run one user interface function of a DTM), the Contract.UserInterface interfaces a DTM's UI
// function implements and is handed (IUserInterfaceFunction, ...Component, ...Controller), the UI function
// registration messages, and the FDT 2 UI function interfaces of Fdt.Dtm.Ui that the frame calls.
// Written from the callers in the DTM parts: it finds the DTM's function class by its
// [DtmUserInterfaceFunction(id)] attribute, creates it, registers the function with the DTM over the DTM's UI
// messaging, initializes it and forwards control, action and close calls to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Fdt;
using Fdt.Dtm;
using Fdt.Dtm.Functions;
using Fdt.Dtm.Ui;
using Fdt.Frame;
using Fdt.Frame.Storage;
using Fdt.Dtm.CommonComponent.Contract;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Contract.UserInterface;
using Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages;
using Fdt.Dtm.CommonComponent.Core.Managers;
using Fdt.Dtm.CommonComponent.Infrastructure.Logging;

namespace Fdt.Dtm
{
    public partial class DeviceTypeInfo
    {
        public DeviceTypeInfo()
        {
        }

        public DeviceTypeInfo(Guid id)
        {
            Id = id;
        }
    }
}

namespace Fdt.Dtm.Ui
{
    /// <summary>A DTM user interface function as the frame drives it.</summary>
    public partial interface IDtmUiControlFunction
    {
        string DtmSystemGuiLabel { get; set; }
        IStandardActions StandardActions { get; }
        IApplicationSpecificActions CustomActions { get; }

        IAsyncResult BeginInit(string dtmRootPath, int functionId, string functionArgument, DeviceTypeInfo deviceTypeInfo,
            IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, IFrame frame, Action closeMeRequest, Guid invokeId,
            bool showIdentificationArea, ProgressCallback progress, AsyncCallback callback, object asyncState = null);
        void EndInit(IAsyncResult asyncResult);
        object CreateControl();
        void ControlLoaded();
        IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState = null);
        void EndClose(IAsyncResult asyncResult);
    }

    public partial interface IStandardActions
    {
        FdtList<StandardActionItem> StandardActionItems { get; }
        event EventHandler<FdtList<StandardActionItem>> StandardActionItemSetChanged;
        void InvokeStandardAction(StandardActionId actionId);
    }

    public partial interface IApplicationSpecificActions
    {
        FdtList<ApplicationSpecificActionItem> ApplicationSpecificActionItems { get; }
        event EventHandler<FdtList<ApplicationSpecificActionItem>> ApplicationSpecificActionItemSetChanged;
        void InvokeApplicationSpecificAction(int actionId);
    }
}

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface
{
    /// <summary>The DTM side of a user interface function: the view model the DTM's UI assembly provides.</summary>
    public partial interface IUserInterfaceFunction
    {
        string DtmSystemGuiLabel { get; set; }
        IAsyncResult BeginInitialize(IUserInterfaceFunctionComponent userInterfaceFunctionComponent, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndInitialize(IAsyncResult asyncResult);
        void ControlLoaded();
        IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndClose(IAsyncResult asyncResult);
        void InvokeStandardAction(StandardActionId action);
        void InvokeCustomAction(int actionId);
        void PossibleDeadlockDetected(DtmDiagnosticInformation diagnosticInformation);
    }

    /// <summary>What the hosting component hands a UI function: its controller, the DTM messaging and the frame.</summary>
    public partial interface IUserInterfaceFunctionComponent
    {
        IUserInterfaceFunctionController Function { get; }
        IDtmUiMessaging DtmUiMessaging { get; }
        Fdt.Frame.Ui.IFrameUi FrameUi { get; }
        string DtmRootPath { get; }
        IDtmLogger Logger { get; }
        IDtmOperationController DtmOperation { get; }
        UserInfo GetUserInfo();
        DeviceTypeInfo GetDtmTypeInfo();
    }

    /// <summary>The calls a UI function makes to its host.</summary>
    public partial interface IUserInterfaceFunctionController
    {
        int FunctionId { get; }
        Guid InvokeId { get; }
        bool ShowIdentificationArea { get; }
        /// <summary>Asks the frame to close the function.</summary>
        void SendCloseRequest();
        /// <summary>Sets the standard actions offered to the frame; throws FdtInvalidStateException once closed.</summary>
        void SetStandardActions(FdtList<StandardActionItem> standardActions);
        /// <summary>Sets the DTM's own actions offered to the frame; throws FdtInvalidStateException once closed.</summary>
        void SetApplicationSpecificActions(FdtList<ApplicationSpecificActionItem> applicationSpecificActions);
    }
}

namespace Fdt.Dtm.CommonComponent.Contract.UserInterface.Messages
{
    /// <summary>Registers an opened user interface function with the DTM.</summary>
    [DataContract]
    public class GuiFunctionRegistrationRequestMessage : DtmRequestMessage
    {
        public GuiFunctionRegistrationRequestMessage(int functionId, Guid invokeId)
        {
            FunctionId = functionId;
            InvokeId = invokeId;
        }

        [DataMember] public int FunctionId { get; set; }
        [DataMember] public Guid InvokeId { get; set; }
    }

    /// <summary>Unregisters a closed user interface function from the DTM.</summary>
    [DataContract]
    public class GuiFunctionUnregistrationRequestMessage : DtmRequestMessage
    {
        public GuiFunctionUnregistrationRequestMessage(int functionId, Guid invokeId)
        {
            FunctionId = functionId;
            InvokeId = invokeId;
        }

        [DataMember] public int FunctionId { get; set; }
        [DataMember] public Guid InvokeId { get; set; }
    }

    [DataContract]
    public class GuiFunctionIdentificationRequestMessage : DtmRequestMessage
    {
        public GuiFunctionIdentificationRequestMessage(int functionId, Guid invokeId)
        {
            FunctionId = functionId;
            InvokeId = invokeId;
        }

        [DataMember] public int FunctionId { get; set; }
        [DataMember] public Guid InvokeId { get; set; }
    }

    [DataContract]
    public class GuiFunctionRegistrationResponseMessage : DtmResponseMessage
    {
    }

    [DataContract]
    public class GuiFunctionUnregistrationResponseMessage : DtmResponseMessage
    {
    }

    [DataContract]
    public class GuiFunctionIdentificationResponseMessage : DtmResponseMessage
    {
    }
}

namespace Fdt.Dtm.CommonComponent.UserInterface
{
    /// <summary>
    /// Runs one user interface function of a DTM for the frame: finds the class marked
    /// [DtmUserInterfaceFunction(functionId)] among the loaded assemblies, creates it, initializes it and registers it
    /// with the DTM; standard and application-specific actions go to it, and the actions it sets are offered to
    /// the frame through the events of <see cref="StandardActions"/> and <see cref="CustomActions"/>.
    /// </summary>
    public class UserInterfaceFunction : IDtmUiFunctionNonModal, IUserInterfaceFunctionComponent, IUserInterfaceFunctionController,
        IStandardActions, IApplicationSpecificActions
    {
        private IUserInterfaceFunction _Function;
        private Action _CloseMeRequest;
        private UserInfo _UserInfo;
        private DeviceTypeInfo _DeviceTypeInfo;
        private IFrame _Frame;
        private volatile bool _Closed;
        private FdtList<StandardActionItem> _StandardActionItems = new FdtList<StandardActionItem>();
        private FdtList<ApplicationSpecificActionItem> _ApplicationSpecificActionItems = new FdtList<ApplicationSpecificActionItem>();

        /// <summary>The DTM's function object, once BeginInit has created it.</summary>
        public IUserInterfaceFunction UserInterfaceFunctionInstance => _Function;

        /// <summary>The control type the function class declares with [DtmUserInterfaceFunctionControl].</summary>
        public Fdt.Deployment.UiControlType? ControlType { get; private set; }

        #region IDtmUiControlFunction

        public string DtmSystemGuiLabel
        {
            get => _Function?.DtmSystemGuiLabel;
            set => _Function.DtmSystemGuiLabel = value;
        }

        public IStandardActions StandardActions => this;
        public IApplicationSpecificActions CustomActions => this;

        public IAsyncResult BeginInit(string dtmRootPath, int functionId, string functionArgument, DeviceTypeInfo deviceTypeInfo,
            IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, IFrame frame, Action closeMeRequest, Guid invokeId,
            bool showIdentificationArea, ProgressCallback progress, AsyncCallback callback, object asyncState = null)
        {
            DtmRootPath = dtmRootPath;
            FunctionId = functionId;
            _DeviceTypeInfo = deviceTypeInfo;
            DtmUiMessaging = dtmUiMessaging;
            _UserInfo = userInfo;
            _Frame = frame;
            _CloseMeRequest = closeMeRequest;
            InvokeId = invokeId;
            ShowIdentificationArea = showIdentificationArea;

            var logger = new DtmLogger();
            logger.Initialize(DtmLoggerInstanceType.Gui, invokeId, dtmRootPath, frame?.Trace);
            Logger = logger;
            DtmOperation = new DtmOperationManager(logger, null, false);

            var functionType = FindFunctionType(functionId);
            ControlType = functionType.GetCustomAttributes(typeof(DtmUserInterfaceFunctionControlAttribute), true)
                                      .Cast<DtmUserInterfaceFunctionControlAttribute>().FirstOrDefault()?.ControlType;
            _Function = (IUserInterfaceFunction)Activator.CreateInstance(functionType);

            // The function is initialized (and listens to the DTM's events) before it registers: the DTM answers the
            // registration with the function's initialize event.
            return Chain(asyncState, callback,
                next => _Function.BeginInitialize(this, progress, handle => next(() => _Function.EndInitialize(handle)), null),
                next => SendMessage(new GuiFunctionRegistrationRequestMessage(functionId, invokeId), next));
        }

        public void EndInit(IAsyncResult asyncResult) => End(asyncResult);

        public object CreateControl() => _Function.CreateControl();

        public void ControlLoaded() => _Function.ControlLoaded();

        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState = null)
        {
            return Chain(asyncState, callback,
                next => _Function.BeginClose(progress, handle => next(() => _Function.EndClose(handle)), null),
                next => SendMessage(new GuiFunctionUnregistrationRequestMessage(FunctionId, InvokeId), next));
        }

        public void EndClose(IAsyncResult asyncResult)
        {
            End(asyncResult);
            _Closed = true;
        }

        #endregion

        #region IUserInterfaceFunctionComponent

        public IUserInterfaceFunctionController Function => this;
        public IDtmUiMessaging DtmUiMessaging { get; private set; }
        public Fdt.Frame.Ui.IFrameUi FrameUi => _Frame?.FrameUi;
        public string DtmRootPath { get; private set; }
        public IDtmLogger Logger { get; private set; }
        public IDtmOperationController DtmOperation { get; private set; }
        public UserInfo GetUserInfo() => _UserInfo;
        public DeviceTypeInfo GetDtmTypeInfo() => _DeviceTypeInfo;

        #endregion

        #region IUserInterfaceFunctionController

        public int FunctionId { get; private set; }
        public Guid InvokeId { get; private set; }
        public bool ShowIdentificationArea { get; private set; }

        public void SendCloseRequest() => _CloseMeRequest?.Invoke();

        public void SetStandardActions(FdtList<StandardActionItem> standardActions)
        {
            ThrowIfClosed();
            _StandardActionItems = standardActions;
            StandardActionItemSetChanged?.Invoke(this, standardActions);
        }

        public void SetApplicationSpecificActions(FdtList<ApplicationSpecificActionItem> applicationSpecificActions)
        {
            ThrowIfClosed();
            _ApplicationSpecificActionItems = applicationSpecificActions;
            ApplicationSpecificActionItemSetChanged?.Invoke(this, applicationSpecificActions);
        }

        #endregion

        #region IStandardActions, IApplicationSpecificActions

        public FdtList<StandardActionItem> StandardActionItems => _StandardActionItems;
        public event EventHandler<FdtList<StandardActionItem>> StandardActionItemSetChanged;
        public void InvokeStandardAction(StandardActionId actionId) => _Function.InvokeStandardAction(actionId);

        public FdtList<ApplicationSpecificActionItem> ApplicationSpecificActionItems => _ApplicationSpecificActionItems;
        public event EventHandler<FdtList<ApplicationSpecificActionItem>> ApplicationSpecificActionItemSetChanged;
        public void InvokeApplicationSpecificAction(int actionId) => _Function.InvokeCustomAction(actionId);

        #endregion

        private void ThrowIfClosed()
        {
            if (_Closed)
            {
                throw new FdtInvalidStateException($"The user interface function {FunctionId} (InvokeId={InvokeId}) is closed.");
            }
        }

        /// <summary>The class of the loaded assemblies that implements IUserInterfaceFunction for <paramref name="functionId"/>.</summary>
        private static Type FindFunctionType(int functionId)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }

                foreach (var type in types)
                {
                    try
                    {
                        if (!type.IsAbstract
                            && type.GetCustomAttributes(typeof(DtmUserInterfaceFunctionAttribute), false).Cast<DtmUserInterfaceFunctionAttribute>().Any(a => a.FunctionId == functionId)
                            && typeof(IUserInterfaceFunction).IsAssignableFrom(type))
                        {
                            return type;
                        }
                    }
                    catch (Exception e) when (e is TypeLoadException || e is System.IO.FileNotFoundException || e is MissingMemberException)
                    {
                        // A type that cannot be loaded in this process is no function class that can run here.
                    }
                }
            }

            throw new FdtArgumentException($"No user interface function with id {functionId}.");
        }

        private void SendMessage(DtmRequestMessage message, Action<Action> next)
        {
            DtmUiMessaging.BeginSendMessages(new FdtList<DtmRequestMessage> { message }, null,
                handle => next(() => DtmUiMessaging.EndSendMessages(handle)), null);
        }

        /// <summary>
        /// Runs asynchronous steps one after the other; each step calls <c>next</c> with the action that ends it (and
        /// may throw). The first failure ends the chain. The result completes, then the callback gets it.
        /// </summary>
        private static IAsyncResult Chain(object asyncState, AsyncCallback callback, params Action<Action<Action>>[] steps)
        {
            var completion = new TaskCompletionSource<object>(asyncState);
            void Run(int index)
            {
                if (index == steps.Length)
                {
                    completion.SetResult(null);
                    callback?.Invoke(completion.Task);
                    return;
                }

                try
                {
                    steps[index](end =>
                    {
                        try
                        {
                            end();
                        }
                        catch (Exception e)
                        {
                            completion.SetException(e);
                            callback?.Invoke(completion.Task);
                            return;
                        }

                        Run(index + 1);
                    });
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                    callback?.Invoke(completion.Task);
                }
            }

            Run(0);
            return completion.Task;
        }

        private static void End(IAsyncResult asyncResult)
        {
            ((Task)asyncResult).GetAwaiter().GetResult();
        }
    }
}
