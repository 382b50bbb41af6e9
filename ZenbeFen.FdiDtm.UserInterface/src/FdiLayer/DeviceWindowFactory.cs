/*
 * Implements the UI engine's device-window factory contract for the DTM by turning each request
 * into a named operation that runs in a UI execution group. EDD window, dialog and pending-action
 * requests become a DTM dynamic-function signal. The returned function info and the operation
 * context are then handed to DeviceWindowManager, and FrameUi opens the DTM UI. Notices that a UIP
 * window or message box opened or closed first signal function management with a
 * UipProcessingRequestMessage, then pass on to a default factory created from the UI engine. File
 * dialogs go straight to that default factory. Apart from the message box, each Begin method
 * attaches the caller's callback afterwards as a WinForms-thread continuation, and each End method
 * reads the result through DtmOperation.End. The only mutable state shared between calls is a
 * lock-guarded map from UIP invoke ids to function instance GUIDs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

using Fdi;
using Fdi.Ui;
using Fdt.Dtm.CommonComponent.Contract.DtmOperations;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using ZenbeFen.FdiDtm.CommunicationManagement;
using ZenbeFen.FdiDtm.FdiLayer.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement;
using ZenbeFen.FdiDtm.FunctionManagement.Extensions;
using ZenbeFen.FdiDtm.FunctionManagement.Messages;
using ZenbeFen.FdiDtm.FunctionManagement.Messages.FdiDeviceModel;
using ZenbeFen.FdiDtm.UserInterface.FdiLayer.Extensions;
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;
using ZenbeFen.Infrastructure.LightInject;

namespace ZenbeFen.FdiDtm.UserInterface.FdiLayer
{
  /// <summary>
  /// The interface members are implemented explicitly, so they can be reached only through an
  /// IDeviceWindowFactory reference. The operation helpers (Start, StartManual, BeginSignal,
  /// EndSignal) and Env come from the GuiServiceComponent base.
  /// </summary>
  internal sealed class DeviceWindowFactory : GuiServiceComponent, IDeviceWindowFactory
  {
    #region ' IDeviceWindowFactory '

    /// <summary>
    /// Holds the dispatcher of whichever thread ran the constructor (WPF creates one for that
    /// thread if it had none), so the factory must be built on the UI thread its callers expect.
    /// </summary>
    private readonly Dispatcher _Dispatcher;

    Dispatcher IDeviceWindowFactory.Dispatcher
    {
      get { return _Dispatcher; }
    }

    /// <summary>
    /// An EDD window has no pending-action control and is never a write action, so the
    /// closing-function check in CreateDtmFunctionAsync never cancels it.
    /// </summary>
    IAsyncResult IDeviceWindowFactory.BeginCreateEddWindow(string nodePath, string nodeLabel, string nodeHelp,
      IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings, AsyncCallback asyncCallback, object asyncState)
    {
      return CreateDtmFunctionAsync<IEddWindow>(asyncCallback, asyncState,
        FunctionManagement.UiEngineWindowType.Window, nodePath, nodeLabel, nodeHelp, editContextOfInvokingWindow, layoutSettings);
    }

    /// <summary>
    /// The type argument must match the TFunctionWindow that BeginCreateEddWindow used, otherwise
    /// the stored result cannot be read as an IEddWindow.
    /// </summary>
    IEddWindow IDeviceWindowFactory.EndCreateEddWindow(IAsyncResult asyncResult)
    {
      return DtmOperation<IEddWindow>.End(asyncResult);
    }

    /// <summary>
    /// Same path as BeginCreateEddWindow, differing only in the Dialog window type, which also
    /// becomes part of the operation name.
    /// </summary>
    IAsyncResult IDeviceWindowFactory.BeginCreateEddDialog(string nodePath, string nodeLabel, string nodeHelp,
      IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings, AsyncCallback asyncCallback, object asyncState)
    {
      return CreateDtmFunctionAsync<IEddDialog>(asyncCallback, asyncState,
        FunctionManagement.UiEngineWindowType.Dialog, nodePath, nodeLabel, nodeHelp, editContextOfInvokingWindow, layoutSettings);
    }

    /// <summary>
    /// Reads the IEddDialog produced by the operation from BeginCreateEddDialog.
    /// </summary>
    IEddDialog IDeviceWindowFactory.EndCreateEddDialog(IAsyncResult asyncResult)
    {
      return DtmOperation<IEddDialog>.End(asyncResult);
    }

    IAsyncResult IDeviceWindowFactory.BeginCreatePendingActionDialog(string nodePath, string nodeLabel, string nodeHelp,
      Fdi.Ui.Presentation.ActionType actionType, IPendingActionControl pendingActionControl,
      IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings, AsyncCallback asyncCallback, object asyncState)
    {
      // Every action opens an action window of the DTM; any action type other than Read is treated as a write
      // action, which is cancelled while the function is closing.
      var uiEngineWindowType = FunctionManagement.UiEngineWindowType.Action;
      // The pending-action control travels through to DeviceWindowManager.PushWindow. For example,
      // ActionType.Read gives isWriteAction false, so the action still opens while the function
      // view model is closing.
      return CreateDtmFunctionAsync<IPendingActionDialog>(asyncCallback, asyncState,
        uiEngineWindowType, nodePath, nodeLabel, nodeHelp, editContextOfInvokingWindow, layoutSettings, pendingActionControl,
        isWriteAction: actionType != Fdi.Ui.Presentation.ActionType.Read);
    }

    /// <summary>
    /// Reads the IPendingActionDialog produced by the operation from
    /// BeginCreatePendingActionDialog.
    /// </summary>
    IPendingActionDialog IDeviceWindowFactory.EndCreatePendingActionDialog(IAsyncResult asyncResult)
    {
      return DtmOperation<IPendingActionDialog>.End(asyncResult);
    }

    /// <summary>
    /// Steps run in a fixed order: get the function instance GUID for the invoke id, register the
    /// window with the tracker, signal function management, and only after that signal ends, tell
    /// the default factory and set the window icon. The outer operation completes only when every
    /// step succeeds; any exception is stored on the context instead.
    /// </summary>
    IAsyncResult IDeviceWindowFactory.BeginUipWindowOpened(IRemoteUipWindow uipWindow,
      AsyncCallback asyncCallback, object asyncState)
    {
      // The callback is not passed to StartManual (asyncCallback is null); preSchedule attaches it
      // as a continuation instead, so it runs on the WinForms thread type after the operation
      // ends.
      return StartManual(
        name: "IDeviceWindowFactory.BeginUipWindowOpened", 
        group: ExG.Ui.SyncUipWindowActions,
        beginAction: context =>
        {
          var uipInfo = uipWindow.UipInfo;
          // Repeated calls with the same invoke id return the same GUID, so the Opened and Closed
          // messages for one UIP invocation carry the same function instance id.
          var functionInvokeUid = GetUipFunctionInstanceId(uipInfo.InvokeId);
          Env.UipWindowTracker.OpenWindow(uipWindow);
          // Any context other than Offline counts as online. Only the Opened message also carries
          // this component's InstanceId.
          var message = new UipProcessingRequestMessage(uipInfo.FunctionId, uipInfo.GetWindowType(),
            FunctionManagement.UiEngineWindowAction.Opened,
            uipInfo.Context != Fdi.Dtm.Ui.Context.Offline,
            functionInvokeUid, InstanceId);
          BeginSignal("IDeviceWindowFactory.BeginUipWindowOpened.BO", ExG.Ui.Exec, message,
            handle =>
            {
              try
              {
                EndSignal(handle);
                // The default factory is started as a separate operation inside the signal
                // callback, so it only learns of the window after function management has handled
                // the Opened message.
                Start("IDeviceWindowFactory.BeginUipWindowOpened.Default", ExG.Ui.Exec,
                  contextWindowOpened => _FdiDefaultDeviceWindowFactory.BeginUipWindowOpened(uipWindow,
                    handleWindowOpened =>
                    {
                      try
                      {
                        _FdiDefaultDeviceWindowFactory.EndUipWindowOpened(handleWindowOpened);
                        // The icon is set on the UIP window handle only after the default factory
                        // has finished its own open handling.
                        SetiDtmWindowIcon(uipWindow.WindowHandle);
                        // This is the only place the outer operation completes successfully; when
                        // both steps succeed, its continuation, and with it the caller's callback,
                        // runs from here.
                        context.SetCompletedWithStateWorkaround();
                      }
                      catch (Exception e)
                      {
                        context.SetException(e);
                      }
                    }, null));
              }
              catch (Exception e)
              {
                context.SetException(e);
              }
            },
            null);
        },
        asyncCallback: null,
        asyncState: asyncState,
        preSchedule: operation =>
        {
          // With no caller callback there is nothing to chain, and the operation simply completes
          // for a later End call.
          if (asyncCallback == null)
            return;
          operation.ContinueWith((parent, context) => asyncCallback(operation), DtmOperationThreadType.WinForms);
        });
    }

    /// <summary>
    /// Ends the operation from BeginUipWindowOpened; it carries no result value.
    /// </summary>
    void IDeviceWindowFactory.EndUipWindowOpened(IAsyncResult asyncResult)
    {
      DtmOperation.End(asyncResult);
    }

    /// <summary>
    ///   Only need to inform FdiDeviceModel, no need to close device window
    /// </summary>
    IAsyncResult IDeviceWindowFactory.BeginUipWindowClosed(IRemoteUipWindow uipWindow,
      AsyncCallback asyncCallback, object asyncState)
    {
      // Mirrors BeginUipWindowOpened, but removes the window from the tracker, sends a Closed
      // message without InstanceId and sets no icon.
      return StartManual(
        name: "IDeviceWindowFactory.BeginUipWindowClosed",
        group: ExG.Ui.SyncUipWindowActions,
        beginAction: context =>
        {
          var uipInfo = uipWindow.UipInfo;
          // Reuses the GUID created when the window opened, because the map entry for this invoke
          // id is kept.
          var functionInvokeUid = GetUipFunctionInstanceId(uipInfo.InvokeId);
          // The window is taken out of the tracker before the signal is sent, so it is removed
          // even if the signal or the default factory later fails.
          Env.UipWindowTracker.CloseWindow(uipWindow);
          var message = new UipProcessingRequestMessage(uipInfo.FunctionId, uipInfo.GetWindowType(),
            FunctionManagement.UiEngineWindowAction.Closed,
            uipInfo.Context != Fdi.Dtm.Ui.Context.Offline,
            functionInvokeUid);
          BeginSignal("IDeviceWindowFactory.BeginUipWindowClosed.BO", ExG.Ui.Exec, message,
            handle =>
            {
              try
              {
                EndSignal(handle);
                Start("IDeviceWindowFactory.BeginUipWindowClosed.Default", ExG.Ui.Exec,
                  contextWindowClosed => _FdiDefaultDeviceWindowFactory.BeginUipWindowClosed(uipWindow,
                    handleWindowClosed =>
                    {
                      try
                      {
                        _FdiDefaultDeviceWindowFactory.EndUipWindowClosed(handleWindowClosed);
                        // Completion is reached only after both the signal and the default
                        // factory's close handling succeed.
                        context.SetCompletedWithStateWorkaround();
                      }
                      catch (Exception e)
                      {
                        context.SetException(e);
                      }
                    }, null));
              }
              catch (Exception e)
              {
                context.SetException(e);
              }
            },
            null);
        },
        asyncCallback: null,
        asyncState: asyncState,
        preSchedule: operation =>
        {
          if (asyncCallback == null)
            return;
          operation.ContinueWith((parent, context) => asyncCallback(operation), DtmOperationThreadType.WinForms);
        });
    }

    /// <summary>
    /// Ends the operation from BeginUipWindowClosed.
    /// </summary>
    void IDeviceWindowFactory.EndUipWindowClosed(IAsyncResult asyncResult)
    {
      DtmOperation.End(asyncResult);
    }

    /// <summary>
    /// A message box is reported under its owner's function id with the UipMessageBox window type.
    /// Unlike UIP windows, it gets no function instance GUID and is not registered with the window
    /// tracker.
    /// </summary>
    IAsyncResult IDeviceWindowFactory.BeginMessageBoxOpened(IntPtr messageBoxWindowHandle, IRemoteUipWindow owner, 
      AsyncCallback asyncCallback, object asyncState)
    {
      return StartManual(
        name: "IDeviceWindowFactory.BeginMessageBoxOpened",
        group: ExG.Ui.SyncUipWindowActions,
        beginAction: context =>
        {
          var uipInfo = owner.UipInfo;
          var message = new UipProcessingRequestMessage(uipInfo.FunctionId, FunctionManagement.UiEngineWindowType.UipMessageBox,
            FunctionManagement.UiEngineWindowAction.Opened, uipInfo.Context != Fdi.Dtm.Ui.Context.Offline);
          BeginSignal("IDeviceWindowFactory.BeginMessageBoxOpened.BO", ExG.Ui.Exec, message, 
            handle =>
            {
              try
              {
                EndSignal(handle);
                Start("IDeviceWindowFactory.BeginMessageBoxOpened.Default", ExG.Ui.Exec,
                  contextMessageBoxOpened => _FdiDefaultDeviceWindowFactory.BeginMessageBoxOpened(messageBoxWindowHandle, owner,
                    handleMessageBoxOpened =>
                    {
                      try
                      {
                        _FdiDefaultDeviceWindowFactory.EndMessageBoxOpened(handleMessageBoxOpened);
                        // Sets the icon on the message box's own handle, not on the owner window.
                        SetiDtmWindowIcon(messageBoxWindowHandle);
                        context.SetCompletedWithStateWorkaround();
                      }
                      catch (Exception e)
                      {
                        context.SetException(e);
                      }
                    }, null));
              }
              catch (Exception e)
              {
                context.SetException(e);
              }
            }, null);
        },
        asyncCallback: null,
        asyncState: asyncState,
        preSchedule: operation =>
        {
          if (asyncCallback == null)
            return;
          operation.ContinueWith((parent, context) => asyncCallback(operation), DtmOperationThreadType.WinForms);
        });
    }

    /// <summary>
    /// Ends the operation from BeginMessageBoxOpened.
    /// </summary>
    void IDeviceWindowFactory.EndMessageBoxOpened(IAsyncResult asyncResult)
    {
      DtmOperation.End(asyncResult);
    }

    /// <summary>
    ///   Only need to inform FdiDeviceModel, no need to close device window
    /// </summary>
    IAsyncResult IDeviceWindowFactory.BeginMessageBoxClosed(IntPtr messageBoxWindowHandle, IRemoteUipWindow owner,
      AsyncCallback asyncCallback, object asyncState)
    {
      // Same sequence as BeginMessageBoxOpened with the Closed action, and no icon is set.
      return StartManual(
        name: "IDeviceWindowFactory.BeginMessageBoxClosed",
        group: ExG.Ui.SyncUipWindowActions,
        beginAction: context =>
        {
          var uipInfo = owner.UipInfo;
          var message = new UipProcessingRequestMessage(uipInfo.FunctionId, FunctionManagement.UiEngineWindowType.UipMessageBox,
            FunctionManagement.UiEngineWindowAction.Closed, uipInfo.Context != Fdi.Dtm.Ui.Context.Offline);
          BeginSignal("IDeviceWindowFactory.BeginMessageBoxClosed.BO", ExG.Ui.Exec, message,
            handle =>
            {
              try
              {
                EndSignal(handle);
                Start("IDeviceWindowFactory.BeginMessageBoxClosed.Default", ExG.Ui.Exec,
                  contextMessageBoxClosed => _FdiDefaultDeviceWindowFactory.BeginMessageBoxClosed(messageBoxWindowHandle, owner,
                    handleMessageBoxClosed =>
                    {
                      try
                      {
                        _FdiDefaultDeviceWindowFactory.EndMessageBoxClosed(handleMessageBoxClosed);
                        context.SetCompletedWithStateWorkaround();
                      }
                      catch (Exception e)
                      {
                        context.SetException(e);
                      }
                    }, null));
              }
              catch (Exception e)
              {
                context.SetException(e);
              }
            }, null);
        },
        asyncCallback: null,
        asyncState: asyncState,
        preSchedule: operation =>
        {
          if (asyncCallback == null)
            return;
          operation.ContinueWith((parent, context) => asyncCallback(operation), DtmOperationThreadType.WinForms);
        });
    }

    /// <summary>
    /// Ends the operation from BeginMessageBoxClosed.
    /// </summary>
    void IDeviceWindowFactory.EndMessageBoxClosed(IAsyncResult asyncResult)
    {
      DtmOperation.End(asyncResult);
    }

    /// <summary>
    /// Picks a localized template for the kind and fills it with args. Any failure falls back to
    /// the enum name: an unlisted kind, a null args array, or a template with {0} but no argument.
    /// For example, ParameterWriteError with an empty args array throws FormatException and returns
    /// "ParameterWriteError".
    /// </summary>
    private string GetMessageBoxText(MessageBoxKind kind, object[] args)
    {
      try
      {
        string text;
        switch (kind)
        {
          case MessageBoxKind.DeviceLockError:
            text = "Failed to lock device.".Loc(Alize);
            break;
          case MessageBoxKind.MethodError:
            text = "Failed to properly close User Interface PlugIn.".Loc(Alize);
            break;
          case MessageBoxKind.ParameterWriteError:
            text = "Failed to modify parameter {0}.".Loc(Alize);
            break;
          case MessageBoxKind.PreEditActionError:
            text = "Pre-edit action was aborted or failed for parameter {0}.".Loc(Alize);
            break;
          case MessageBoxKind.PostEditActionError:
            text = "Post-edit action was aborted or failed for parameter {0}.".Loc(Alize);
            break;
          case MessageBoxKind.WaveformUpdateError:
            text = "Failed to modify waveform {0}.".Loc(Alize);
            break;
          case MessageBoxKind.WaveformZoomError:
            text = "Failed to modify zooming values for axis {0}.".Loc(Alize);
            break;
          case MessageBoxKind.InitializeMenuError:
            text = "Failed to initialize menu {0}.".Loc(Alize);
            break;
          case MessageBoxKind.WindowCreationError:
            text = "Failed to create Edd window.".Loc(Alize);
            break;
          case MessageBoxKind.OverwriteObject:
            text = "{0} already exists. Do you want to replace it?".Loc(Alize);
            break;
          default:
            throw new ArgumentOutOfRangeException("kind");
        }
        // Extra arguments are ignored, so kinds whose template has no placeholder format fine with
        // any args.
        return string.Format(text, args);
      }
      catch
      {
        return kind.ToString();
      }
    }

    /// <summary>
    /// The caption is the DTM system label, a space, then the current function's label. If
    /// Env.Instance or its Function is null, the label becomes null and the caption ends in the
    /// trailing space.
    /// </summary>
    private MessageBoxResult ShowMessageBox(MessageBoxKind kind, MessageBoxImage icon, MessageBoxButton buttons, object[] args)
    {
      var message = GetMessageBoxText(kind, args);
      return FrameUi.ShowMessageBox(message, Env.DtmSystemLabel + " " + Env.Instance?.Function?.Label, buttons, icon);
    }

    /// <summary>
    /// Unlike the other Begin methods, the caller's callback goes straight to Start, and the box is
    /// shown synchronously inside the operation's function.
    /// </summary>
    IAsyncResult IDeviceWindowFactory.BeginShowMessageBox(MessageBoxKind kind, MessageBoxImage icon, MessageBoxButton buttons, IEditContext editContextOfInvokingWindow, object[] args, AsyncCallback asyncCallback, object asyncState)
    {
      return Start<MessageBoxResult>(
        name: "IDeviceWindowFactory.BeginShowMessageBox", 
        group: ExG.Ui.Exec,
        function: context => ShowMessageBox(kind, icon, buttons, args),
        asyncCallback: asyncCallback,
        asyncState: asyncState);
    }

    /// <summary>
    /// Returns the button the user chose in the box shown by BeginShowMessageBox.
    /// </summary>
    MessageBoxResult IDeviceWindowFactory.EndShowMessageBox(IAsyncResult asyncResult)
    {
      return DtmOperation<MessageBoxResult>.End(asyncResult);
    }

    #endregion

    #region ' FileDialog '

    /// <summary>
    /// Sends no signal to function management. The default factory's dialog becomes the operation
    /// result, and an exception from its End call is stored on the context instead.
    /// </summary>
    IAsyncResult IDeviceWindowFactory.BeginCreateImportFileDialog(IRemoteUipWindow owner, string suggestedFileName, string filter, 
      int suggestedFilterIndex, AsyncCallback asyncCallback, object asyncState)
    {
      return StartManual<IFileDialog>(
        name: "IDeviceWindowFactory.BeginCreateImportFileDialog",
        group: ExG.Ui.Exec,
        beginAction: context => _FdiDefaultDeviceWindowFactory.BeginCreateImportFileDialog(
            owner, suggestedFileName, filter, suggestedFilterIndex, 
            ar =>
            {
              try
              {
                context.SetResult(_FdiDefaultDeviceWindowFactory.EndCreateImportFileDialog(ar));
              }
              catch (Exception e)
              {
                context.SetException(e);
              }
            }, null),
        asyncCallback: null,
        asyncState: asyncState,
        preSchedule: operation =>
        {
          if (asyncCallback == null)
            return;
          operation.ContinueWith((parent, context) => asyncCallback(operation), DtmOperationThreadType.WinForms);
        });
    }

    /// <summary>
    /// Reads the IFileDialog produced by BeginCreateImportFileDialog.
    /// </summary>
    IFileDialog IDeviceWindowFactory.EndCreateImportFileDialog(IAsyncResult asyncResult)
    {
      return DtmOperation<IFileDialog>.End(asyncResult);
    }

    /// <summary>
    /// Same forwarding pattern as the import dialog, using the default factory's export variant.
    /// </summary>
    IAsyncResult IDeviceWindowFactory.BeginCreateExportFileDialog(IRemoteUipWindow owner, string suggestedFileName, string filter,
      int suggestedFilterIndex, AsyncCallback asyncCallback, object asyncState)
    {
      return StartManual<IFileDialog>(
        name: "IDeviceWindowFactory.BeginCreateExportFileDialog",
        group: ExG.Ui.Exec,
        beginAction: context => _FdiDefaultDeviceWindowFactory.BeginCreateExportFileDialog(
            owner, suggestedFileName, filter, suggestedFilterIndex, 
            ar =>
            {
              try
              {
                context.SetResult(_FdiDefaultDeviceWindowFactory.EndCreateExportFileDialog(ar));
              }
              catch (Exception e)
              {
                context.SetException(e);
              }
            }, null),
        asyncCallback: null,
        asyncState: asyncState,
        preSchedule: operation =>
        {
          if (asyncCallback == null)
            return;
          operation.ContinueWith((parent, context) => asyncCallback(operation), DtmOperationThreadType.WinForms);
        });
    }

    /// <summary>
    /// Reads the IFileDialog produced by BeginCreateExportFileDialog.
    /// </summary>
    IFileDialog IDeviceWindowFactory.EndCreateExportFileDialog(IAsyncResult asyncResult)
    {
      return DtmOperation<IFileDialog>.End(asyncResult);
    }

    #endregion

    #region ' Fields '

    /// <summary>
    /// Receives every UIP window, message box and file dialog call after this class has done its
    /// own signalling.
    /// </summary>
    private readonly IDeviceWindowFactory _FdiDefaultDeviceWindowFactory;

    /// <summary>
    /// Maps a UIP invoke id to the GUID sent to function management. Access is guarded by locking
    /// this dictionary. Entries are added here and never removed by this class, so an invoke id
    /// keeps its GUID for the factory's lifetime.
    /// </summary>
    private readonly Dictionary<InvokeId, Guid> _UipInvokeId2FunctionInvokeIdMap =
      new Dictionary<InvokeId, Guid>();

    #endregion

    /// <summary>
    /// The injected environment supplies the DTM system label used to build the default factory.
    /// </summary>
    public DeviceWindowFactory([Inject] IGuiEnvironment env) : base(env)
    {
      _Dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
      // The default factory is created once per instance and shared by every forwarded call.
      _FdiDefaultDeviceWindowFactory = Fdi.Ui.UiEngine.CreateDefaultDeviceWindowFactory(null, null, env.DtmSystemLabel, null);
    }

    /// <summary>
    /// Get-or-add under the lock, so two threads asking for a new invoke id at once still get one
    /// shared GUID. For example, the first call for id A stores and returns a new GUID G, and later
    /// calls for A return G.
    /// </summary>
    private Guid GetUipFunctionInstanceId(InvokeId invokeId)
    {
      Guid functionInvokeUid;
      lock (_UipInvokeId2FunctionInvokeIdMap)
      {
        if (!_UipInvokeId2FunctionInvokeIdMap.TryGetValue(invokeId, out functionInvokeUid))
        {
          functionInvokeUid = Guid.NewGuid();
          _UipInvokeId2FunctionInvokeIdMap[invokeId] = functionInvokeUid;
        }
      }
      return functionInvokeUid;
    }

    /// <summary>
    /// Builds a DTM function request for the node and asks function management which DTM function
    /// to open. The window is then registered with DeviceWindowManager under a new id together with
    /// the operation context, and opened through FrameUi. Success is not set in this method; only
    /// cancellation and failures end the operation here.
    /// </summary>
    private IAsyncResult CreateDtmFunctionAsync<TFunctionWindow>(AsyncCallback asyncCallback, object asyncState,
      FunctionManagement.UiEngineWindowType windowType, string nodePath, string nodeLabel, string nodeHelp,
      IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings = null, IPendingActionControl pendingActionControl = null,
      bool isWriteAction = false)
    {
      // The edit context must be an EditContext, or the cast throws in the Begin call before any
      // operation starts. A null reference passes the cast but fails later when IsOnline is read.
      var parentEditContext = (EditContext) editContextOfInvokingWindow;
      // The window type is appended to the name, for example
      // "IDeviceWindowFactory.BeginCreateEddAction" for an action dialog.
      var rawOperationName = "IDeviceWindowFactory.BeginCreateEdd" + windowType;
      return StartManual<TFunctionWindow>(
        name: rawOperationName,
        group: ExG.Ui.Exec,
        beginAction: context =>
        {
          // Only write actions are checked, and the function view model is resolved from the
          // container at run time, not when Begin is called.
          if (isWriteAction && IoC.GetInstance<IGuiFunctionViewModel>().IsClosing)
          {
            context.SetCancelled("Function window closing. Action execution cancelled.");
            return;
          }
          var isOnline = parentEditContext.IsOnline;
          // The node path, run through CutUid, is joined with a dot to the online flag converted
          // by FromBool, so one node gets a separate path for online and offline.
          var fullNodePath = $"{nodePath.CutUid()}.{isOnline.FromBool()}";
          var message = new DtmDynamicFunctionRequestMessage(windowType, fullNodePath,
            nodeLabel, nodeHelp, isOnline);

          BeginSignal<DtmFunctionInfo>(rawOperationName + ".GetDtmFunction", ExG.Ui.Exec, message,
            handleGetDynamicFunctionId =>
            {
              // A failure of the signal, the push or the open request ends the operation with it,
              // so End on the caller side does not wait forever.
              try
              {
              var dtmFunctionInfo = EndSignal<DtmFunctionInfo>(handleGetDynamicFunctionId);
              // A fresh id per request lets a failed open remove exactly this window's
              // registration.
              var windowId = Guid.NewGuid();
              // The window is registered before BeginOpenDtmUi is called, so the registration
              // already exists while the DTM UI opens.
              DeviceWindowManager.PushWindow(windowId, windowType, context, dtmFunctionInfo, 
                  parentEditContext, layoutSettings, pendingActionControl);
              FrameUi.BeginOpenDtmUi(dtmFunctionInfo.ToUiFunction(), handle =>
              {
                try
                {
                  FrameUi.EndOpenDtmUi(handle);
                }
                catch (Exception e)
                {
                  // The registration is popped before the exception is stored, so no entry remains
                  // for a window that never opened.
                  DeviceWindowManager.PopWindow(windowId);
                  context.SetException(e);
                }
              }, null);
              }
              catch (Exception e)
              {
                context.SetException(e);
              }
            }, null);
        },
        asyncCallback: null,
        asyncState: asyncState,
        preSchedule: operation =>
        {
          if (asyncCallback == null)
            return;
          // As in the other Begin methods, the caller's callback runs as a WinForms-thread
          // continuation once the operation ends, in whatever state it ends.
          operation.ContinueWith((parent, context) => asyncCallback(operation), DtmOperationThreadType.WinForms);
        });
    }
  }
}
