/*
 * Creates and sizes the device windows, dialogs and message boxes of the user interface, and keeps
 * modality consistent across local windows and registered remote UIP windows. Each operation uses
 * the Begin/End asynchronous pattern over ManualAsyncResult. The creation and message box methods
 * must be called on the dispatcher thread, while the UIP, remote message box and file dialog
 * notifications queue their work onto that dispatcher from any thread. The shared state is the
 * list of UIP window entries and the modality stack of open dialog handles, and the code shown
 * changes it only on the dispatcher thread. Whenever a dialog opens or closes, the UI thread's
 * windows and the UIP windows are sorted by Z order and chained by owner, and every window except
 * the top-most dialog is disabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Fdi.Frame;
using Fdi.Ui.Common.Utilities;
using Fdi.Ui.Presentation;
using Fdi.Ui.Web;

namespace Fdi.Ui.DefaultDeviceWindowFactory
{
    using Resources = Fdi.Ui.Resources.Resources;
    /// <summary>
    /// Implements IDeviceWindowFactory, and each instance is bound to the dispatcher of the thread
    /// that constructs it.
    /// </summary>
    class DeviceWindowFactory : IDeviceWindowFactory
    {
        /// <summary>
        /// Shared by all instances; it reads the "Fdi.Ui.Resources.Resources" tables of this
        /// assembly to build message box texts.
        /// </summary>
        static readonly ResourceManager _resourceManager;
        /// <summary>
        /// Optional delegate that maps the invoking edit context to the context a new window or
        /// dialog uses. It may be null.
        /// </summary>
        private readonly EditContextProvider _editContextProvider;
        /// <summary>
        /// Holds one entry per open remote UIP window, together with that window's message box
        /// handles and file dialogs. The open notification refuses to register the same window
        /// twice.
        /// </summary>
        private readonly List<RemoteUipWindowEntry> _uipWindows = new List<RemoteUipWindowEntry>();
        /// <summary>
        /// Handles of open modal dialogs in opening order. The last element is the one dialog left
        /// enabled, and while the list is non-empty every other tracked window is disabled.
        /// </summary>
        private readonly List<Win32Window> _modalityStack = new List<Win32Window>();
        /// <summary>
        /// Culture used for resource lookup and for message boxes. It falls back to
        /// CurrentUICulture.
        /// </summary>
        readonly CultureInfo _currentCulture;
        /// <summary>
        /// Dispatcher of the constructing thread. The Begin methods either verify access to it or
        /// queue their work onto it.
        /// </summary>
        readonly Dispatcher _dispatcher;
        readonly string _captionOfMessageBox;
        readonly ITrace _trace;
        /// <summary>
        /// Fixed pixel allowances that the size calculations add for the window frame and the
        /// scrollbars.
        /// </summary>
        const double WidthOfWindowFrame = 20;
        const double WidthOfVerticalScrollbar = 20;
        const double HeightOfHorizontalScrollbar = 20;
        const double HeightOfWindowFrame = 40;
        /// <summary>
        /// Row counts for the pending action dialog: the minimum height shows 5 rows, and the
        /// equal-width maximum height shows 15 rows.
        /// </summary>
        const double MinimumVisibleRowItems = 5;
        const double MinimumVisibleRowItemsWithOutScroll = 15;
        /// <summary>
        /// Win32 values. The extended style index and the no-activate flag filter enumerated
        /// windows, the next-window command walks the Z order, and the parent index sets a window's
        /// owner.
        /// </summary>
        const int GwlExStyle = -20;
        const int WsExNoActivate = 0x08000000;
        const uint GwHwndNext = 2;
        const int GwlHwndParent = -8;

        public Dispatcher Dispatcher => _dispatcher;

        static DeviceWindowFactory()
        {
            // The resource manager is created once for the type, before any instance is
            // constructed.
            _resourceManager = new ResourceManager("Fdi.Ui.Resources.Resources", typeof(DeviceWindowFactory).Assembly);
        }

        /// <summary>
        /// Must run on the UI thread, because Dispatcher.CurrentDispatcher binds this factory to
        /// the calling thread.
        /// </summary>
        public DeviceWindowFactory(EditContextProvider editContextProvider, ITrace trace, string captionOfMessageBox, CultureInfo currentCulture = null)
        {
            _editContextProvider = editContextProvider;
            _trace = trace;
            _captionOfMessageBox = captionOfMessageBox;
            _currentCulture = currentCulture ?? CultureInfo.CurrentUICulture;
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public IAsyncResult BeginCreateEddWindow(string nodePath, string nodeLabel, string nodeHelp, IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings, AsyncCallback asyncCallback, object asyncState)
        {
            // Throws unless the caller is on the dispatcher thread. The window is created
            // synchronously, so the result is reported before Begin returns.
            _dispatcher.VerifyAccess();
            var manualAsyncResult = new ManualAsyncResult<IEddWindow>(asyncCallback, asyncState);
            try
            {
                manualAsyncResult.ReportCompletion(CreateEddWindow(editContextOfInvokingWindow, layoutSettings));
            }
            catch (Exception ex)
            {
                // Creation errors, including a null edit context, are reported through the result
                // instead of being thrown from Begin.
                manualAsyncResult.ReportFailure(ex);
            }
            return manualAsyncResult;
        }

        public IEddWindow EndCreateEddWindow(IAsyncResult asyncResult)
        {
            _dispatcher.VerifyAccess();
            // The cast needs the object that BeginCreateEddWindow returned. Waiting is refused
            // because this always runs on the dispatcher thread.
            var manualAsyncResult = (ManualAsyncResult<IEddWindow>)asyncResult;
            if (!manualAsyncResult.IsCompleted)
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of a Edd Window creation on UI thread.");
            }

            return manualAsyncResult.Result;
        }

        /// <summary>
        /// Passes the invoking context through the provider with false. If no provider is set, or
        /// the provider returns null, the invoking context is used. The window is then sized by the
        /// layout type.
        /// </summary>
        private IEddWindow CreateEddWindow(IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings)
        {
            if (editContextOfInvokingWindow == null)
            {
                throw new ArgumentNullException(nameof(editContextOfInvokingWindow));
            }

            //remote EDDEngine에서 canditateEditcontext를 local EDDEngine용으로 재구성
            IEditContext editContextOfNewWindow = _editContextProvider != null ? (_editContextProvider(editContextOfInvokingWindow, false) ?? editContextOfInvokingWindow) : editContextOfInvokingWindow;
            EddWindow eddWindow = null;
            // An equal-width layout gets a fixed width derived from the column settings, and its
            // height is left to the window's defaults.
            if (layoutSettings.LayoutType == LayoutType.COLUMNWIDTH_EQUAL)
            {
                eddWindow = new EddWindow(this, editContextOfNewWindow)
                {
                    Width = CalculateWindowWidthFromLayoutSettings(layoutSettings) //뷰 너비를 가이드에 맞춰 레이아웃
                };
            }
            else
            {
                // Other layouts size to their content, centred on the owner. For example, on a
                // 1920x1080 primary screen this gives MinWidth 480 and MaxHeight 980.
                eddWindow = new EddWindow(this, editContextOfNewWindow)
                {

                    //Auto Layout Based Sizing
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    MinWidth = SystemParameters.PrimaryScreenWidth * 0.25,
                    MaxHeight = SystemParameters.PrimaryScreenHeight - 100,
                };
            }
            return eddWindow;
        }


        /// <summary>
        /// Derives the width from the column settings. For example, MinimumColumnWidth 200,
        /// MaximumGroupNesting 2, HorizontalSpaceOfGroupFrame 10, MinimumVisibleColumnCount 3 and
        /// Gutter 5 give 3*220 + 10 + 4*5 + 20 + 20 = 730.
        /// </summary>
        private static double CalculateWindowWidthFromLayoutSettings(UidLayoutSettings layoutSettings)
        {
            var widthOfGroupFrame = layoutSettings.HorizontalSpaceOfGroupFrame;
            // Each column reserves room for a group frame at every nesting level, so nesting 2
            // with frame 10 adds 20 to the column width.
            var widthOfColumnArea = layoutSettings.MinimumColumnWidth + (layoutSettings.MaximumGroupNesting * layoutSettings.HorizontalSpaceOfGroupFrame);
            // There is one gutter more than the number of columns, so gutters sit on both outer
            // edges as well as between columns.
            return layoutSettings.MinimumVisibleColumnCount * widthOfColumnArea
                    + widthOfGroupFrame + (layoutSettings.MinimumVisibleColumnCount + 1) * layoutSettings.Gutter
                    + WidthOfWindowFrame + WidthOfVerticalScrollbar;
        }


        public IAsyncResult BeginCreateEddDialog(string nodePath, string nodeLabel, string nodeHelp, IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings, AsyncCallback asyncCallback, object asyncState)
        {
            _dispatcher.VerifyAccess();
            var manualAsyncResult = new ManualAsyncResult<IEddDialog>(asyncCallback, asyncState);
            try
            {
                // The dialog is created synchronously. CreateEddDialog reports completion itself,
                // and this catch reports any exception thrown before that.
                CreateEddDialog(editContextOfInvokingWindow, layoutSettings, manualAsyncResult);
            }
            catch (Exception ex)
            {
                manualAsyncResult.ReportFailure(ex);
            }
            return manualAsyncResult;
        }



        public IEddDialog EndCreateEddDialog(IAsyncResult asyncResult)
        {
            _dispatcher.VerifyAccess();
            var manualAsyncResult = (ManualAsyncResult<IEddDialog>)asyncResult;
            if (!manualAsyncResult.IsCompleted)
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of a Edd Dialog creation on UI thread.");
            }

            return manualAsyncResult.Result;
        }

        /// <summary>
        /// Works like CreateEddWindow, but it passes true to the edit context provider and reports
        /// the dialog into the given result.
        /// </summary>
        private void CreateEddDialog(IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings, ManualAsyncResult<IEddDialog> manualAsyncResult)
        {
            if (editContextOfInvokingWindow == null)
            {
                throw new ArgumentNullException(nameof(editContextOfInvokingWindow));
            }

            //remote EDDEngine에서 canditateEditcontext를 local EDDEngine용으로 재구성
            IEditContext editContextOfNewWindow = _editContextProvider != null ? (_editContextProvider(editContextOfInvokingWindow, true) ?? editContextOfInvokingWindow) : editContextOfInvokingWindow;
            EddDialog eddWindow = null;
            // Uses the same sizing rules as CreateEddWindow: a fixed width for equal-width
            // layouts, otherwise size to content with screen-based limits.
            if (layoutSettings.LayoutType == LayoutType.COLUMNWIDTH_EQUAL)
            {
                eddWindow = new EddDialog(this, editContextOfNewWindow)
                {
                    Width = CalculateWindowWidthFromLayoutSettings(layoutSettings) //뷰 너비를 가이드에 맞춰 레이아웃
                };
            }
            else
            {
                eddWindow = new EddDialog(this, editContextOfNewWindow)
                {
                    //Auto Layout Based Sizing
                    SizeToContent = SizeToContent.WidthAndHeight,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    MinWidth = SystemParameters.PrimaryScreenWidth * 0.25,
                    MaxHeight = SystemParameters.PrimaryScreenHeight - 100,
                };
            }
            // Completion is reported here, so an exception thrown earlier in this method reaches
            // the caller only through BeginCreateEddDialog's catch.
            manualAsyncResult.ReportCompletion(eddWindow);
        }

        public IAsyncResult BeginCreatePendingActionDialog(string nodePath, string nodeLabel, string nodeHelp, ActionType actionType, IPendingActionControl pendingActionControl, IEditContext editContextOfInvokingWindow, UidLayoutSettings layoutSettings, AsyncCallback asyncCallback, object asyncState)
        {
            _dispatcher.VerifyAccess();
            var manualAsyncResult = new ManualAsyncResult<IPendingActionDialog>(asyncCallback, asyncState);
            try
            {
                // Only the pending action control and the layout settings shape the dialog. Null
                // arguments become failures of the returned result.
                CreatePendingActionDialog(pendingActionControl, layoutSettings, manualAsyncResult);
            }
            catch (Exception ex)
            {
                manualAsyncResult.ReportFailure(ex);
            }
            return manualAsyncResult;
        }

        public IPendingActionDialog EndCreatePendingActionDialog(IAsyncResult asyncResult)
        {
            _dispatcher.VerifyAccess();
            var manualAsyncResult = (ManualAsyncResult<IPendingActionDialog>)asyncResult;
            if (!manualAsyncResult.IsCompleted)
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of a PendingAction Dialog creation on UI thread.");
            }

            return manualAsyncResult.Result;
        }

        private void CreatePendingActionDialog(IPendingActionControl pendingActionControl, UidLayoutSettings layoutSettings, ManualAsyncResult<IPendingActionDialog> manualAsyncResult)
        {
            if (pendingActionControl == null)
            {
                throw new ArgumentNullException(nameof(pendingActionControl));
            }
            if (layoutSettings == null)
            {
                throw new ArgumentNullException(nameof(layoutSettings));
            }
            var pendingActionDialog = new PendingActionDialog(pendingActionControl, this);
            
            // Both layout types get the same minimums. Equal-width layouts are also capped at the
            // EDD window width and at the height of 15 rows.
            if (layoutSettings.LayoutType == LayoutType.COLUMNWIDTH_EQUAL)
            {
                // The minimum width is one column plus 20 + 20. For example, MinimumColumnWidth
                // 200 gives 240.
                pendingActionDialog.MinWidth = layoutSettings.MinimumColumnWidth + (20) + (20);
                pendingActionDialog.MinHeight = CalculateWindowHeightFromLayoutSettings(layoutSettings, MinimumVisibleRowItems);
                pendingActionDialog.MaxWidth = CalculateWindowWidthFromLayoutSettings(layoutSettings);
                pendingActionDialog.MaxHeight = CalculateWindowHeightFromLayoutSettings(layoutSettings, MinimumVisibleRowItemsWithOutScroll);
            }
            else
            {
                pendingActionDialog.MinWidth = layoutSettings.MinimumColumnWidth + (20) + (20);
                pendingActionDialog.MinHeight = CalculateWindowHeightFromLayoutSettings(layoutSettings, MinimumVisibleRowItems);
            }
            manualAsyncResult.ReportCompletion(pendingActionDialog);
        }

        /// <summary>
        /// Derives the height from the row pitch. For example, HeightUnit 20 and
        /// GapBetweenColumnItems 4 give 24*5 + 20 + 40 = 180 for 5 rows and 24*15 + 60 = 420 for 15
        /// rows.
        /// </summary>
        private static double CalculateWindowHeightFromLayoutSettings(UidLayoutSettings layoutSettings, double numberOfRowItems)
        {
            return ((layoutSettings.HeightUnit + layoutSettings.GapBetweenColumnItems) * numberOfRowItems)
                                            + /* scrollbarHeight */ 20
                                            + HeightOfWindowFrame;
        }

        public IAsyncResult BeginUipWindowOpened(IRemoteUipWindow uipWindow, AsyncCallback asyncCallback, object asyncState)
        {
            // Can be called from any thread. Registration runs later on the dispatcher, and the
            // result completes there.
            var manualAsyncResult = new ManualAsyncResult<bool>(asyncCallback, asyncState);

            _dispatcher.BeginInvoke(new Action(() =>
            {
                if (uipWindow == null)
                {
                    manualAsyncResult.ReportFailure(new ArgumentNullException(nameof(uipWindow)));
                    return;
                }
                // The lookup compares IRemoteUipWindow references, so only the same instance
                // counts as already opened.
                var remoteUipWindow = _uipWindows.FirstOrDefault(x => x.UipWindow == uipWindow);
                if (remoteUipWindow != null)
                {
                    manualAsyncResult.ReportFailure(new InvalidOperationException("UIP window is already opened."));
                    return;
                }
                remoteUipWindow = new RemoteUipWindowEntry(uipWindow, this);
                _uipWindows.Add(remoteUipWindow);

                // A modal UIP window is pushed onto the modality stack, which disables every other
                // window. A modeless one only re-chains owners and enable states so that it joins
                // the others.
                if (uipWindow.IsModal)
                {
                    AdjustWindowsBeforeDialogIsOpened(uipWindow.WindowHandle);
                }
                else
                {
                    UpdateModalityStateOfAllWindows();
                }
                // The boolean payload carries no information; it only marks that the notification
                // has completed.
                manualAsyncResult.ReportCompletion(false);
            }));

            return manualAsyncResult;
        }

        public void EndUipWindowOpened(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> manualAsyncResult = (ManualAsyncResult<bool>)asyncResult;
            // Refuses to wait on the UI thread for work that may still be queued on that same
            // dispatcher. Other threads reach the Result read.
            if (!manualAsyncResult.IsCompleted && Dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of asynchronous window closing on UI thread.");
            }
            var completed = manualAsyncResult.Result;
        }

        public IAsyncResult BeginUipWindowClosed(IRemoteUipWindow uipWindow, AsyncCallback asyncCallback, object asyncState)
        {
            var manualAsyncResult = new ManualAsyncResult<bool>(asyncCallback, asyncState);

            _dispatcher.BeginInvoke(new Action(() =>
            {
                if (uipWindow == null)
                {
                    manualAsyncResult.ReportFailure(new ArgumentNullException(nameof(uipWindow)));
                    return;
                }
                // A close for a window that was never registered is reported as a failure, and the
                // modality state is left untouched.
                var remoteUipWindowEntry = _uipWindows.FirstOrDefault(x => x.UipWindow == uipWindow);
                if (remoteUipWindowEntry == null)
                {
                    manualAsyncResult.ReportFailure(new InvalidOperationException("BeginUipWindowClosed is called with uipWindow instance that is not controlled by device window factory"));
                    return;
                }
                // Dispose closes the entry's file dialogs and removes their handles and its
                // message box handles from the modality stack before the entry is dropped.
                remoteUipWindowEntry.Dispose();
                _uipWindows.Remove(remoteUipWindowEntry);

                // For a modal window, its own handle is popped and stale handles are purged. In
                // both branches the remaining windows are re-chained and re-enabled.
                if (uipWindow.IsModal)
                {
                    AdjustWindowsAfterDialogWasClosed(uipWindow.WindowHandle);
                }
                else
                {
                    UpdateModalityStateOfAllWindows();
                }
                manualAsyncResult.ReportCompletion(false);
            }));

            return manualAsyncResult;
        }

        public void EndUipWindowClosed(IAsyncResult asyncResult)
        {
            ManualAsyncResult<bool> manualAsyncResult = (ManualAsyncResult<bool>)asyncResult;
            if (!manualAsyncResult.IsCompleted && _dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of asynchronous window closing on UI thread.");
            }
            var completed = manualAsyncResult.Result;
        }

        public IAsyncResult BeginMessageBoxOpened(IntPtr messgaeBoxWindowHandle, IRemoteUipWindow owner, AsyncCallback asyncCallback, object asyncState)
        {
            var manualAsyncResult = new ManualAsyncResult<bool>(asyncCallback, asyncState);

            _dispatcher.BeginInvoke(new Action(() =>
            {
                // The owning UIP must be registered. Its entry remembers the handle so that
                // Win32Window.SetOwner routes ownership changes for this message box through the
                // UIP's callback proxy.
                var remoteUipWindowEntry = _uipWindows.FirstOrDefault(x => x.UipWindow == owner);
                if (remoteUipWindowEntry == null)
                {
                    manualAsyncResult.ReportFailure(new InvalidOperationException("BeginMessageBoxOpened called from uipWindow instance that is not controlled by device window factory"));
                    return;
                }

                remoteUipWindowEntry.MessageBoxes.Add(messgaeBoxWindowHandle);

                // The remote message box becomes the top of the modality stack, and every other
                // tracked window is disabled.
                AdjustWindowsBeforeDialogIsOpened(messgaeBoxWindowHandle);
                manualAsyncResult.ReportCompletion(false);
            }));

            return manualAsyncResult;
        }

        public void EndMessageBoxOpened(IAsyncResult asyncResult)
        {
            // Unlike the UIP notifications, this End requires the dispatcher thread, and it throws
            // if the queued registration has not run yet.
            _dispatcher.VerifyAccess();
            var manualAsyncResult = (ManualAsyncResult<bool>)asyncResult;
            if (!manualAsyncResult.IsCompleted)
            {
                throw new InvalidOperationException("It is illegal to wait for the BeginShowMessageBox() asynchronous operation completion on UI thread.");
            }
            var completed = manualAsyncResult.Result;
        }

        public IAsyncResult BeginMessageBoxClosed(IntPtr messgaeBoxWindowHandle, IRemoteUipWindow owner, AsyncCallback asyncCallback, object asyncState)
        {
            var manualAsyncResult = new ManualAsyncResult<bool>(asyncCallback, asyncState);

            _dispatcher.BeginInvoke(new Action(() =>
            {
                var remoteUipWindowEntry = _uipWindows.FirstOrDefault(x => x.UipWindow == owner);
                if (remoteUipWindowEntry == null)
                {
                    manualAsyncResult.ReportFailure(new InvalidOperationException("BeginMessageBoxClosed called from uipWindow instance that is not controlled by device window factory"));
                    return;
                }

                // Removing a handle that is not in the list has no effect, and the stack cleanup
                // below tolerates it as well.
                remoteUipWindowEntry.MessageBoxes.Remove(messgaeBoxWindowHandle);

                AdjustWindowsAfterDialogWasClosed(messgaeBoxWindowHandle);
                manualAsyncResult.ReportCompletion(false);
            }));

            return manualAsyncResult;
        }

        public void EndMessageBoxClosed(IAsyncResult asyncResult)
        {
            _dispatcher.VerifyAccess();
            var manualAsyncResult = (ManualAsyncResult<bool>)asyncResult;
            if (!manualAsyncResult.IsCompleted)
            {
                throw new InvalidOperationException("It is illegal to wait for the BeginShowMessageBox() asynchronous operation completion on UI thread.");
            }
            var completed = manualAsyncResult.Result;
        }

        public IAsyncResult BeginShowMessageBox(MessageBoxKind kind, MessageBoxImage icon, MessageBoxButton buttons, IEditContext editContextOfInvokingWindow, object[] args, AsyncCallback asyncCallback, object asyncState)
        {
            // Must be called on the UI thread. The text comes from the kind and args, and an
            // unknown kind throws straight out of this method.
            _dispatcher.VerifyAccess();
            var asyncResult = new ManualAsyncResult<MessageBoxResult>(asyncCallback, asyncState);
            var messageBoxText = GetMessageBoxText(kind, args);

            var messageBox = MessageBoxView.CreateMessageBox(_captionOfMessageBox, messageBoxText, icon, buttons, MessageBoxResult.None, _currentCulture, _ => { });
            // The handle is pushed before the dialog is shown, so every other tracked window is
            // already disabled while the message box is open.
            AdjustWindowsBeforeDialogIsOpened(messageBox.Handle);
            // The callback pops the handle first, which restores owners and enable states, and
            // only then completes the result with the user's choice.
            messageBox.ShowDialog(result =>
            {
                AdjustWindowsAfterDialogWasClosed(messageBox.Handle);
                
                asyncResult.ReportCompletion(result);
            });
            return asyncResult;
        }

        public MessageBoxResult EndShowMessageBox(IAsyncResult asyncResult)
        {
            _dispatcher.VerifyAccess();
            var manualAsyncResult = (ManualAsyncResult<MessageBoxResult>)asyncResult;
            if (!manualAsyncResult.IsCompleted)
            {
                throw new InvalidOperationException("It is illegal to wait for the BeginShowMessageBox() asynchronous operation completion on UI thread.");
            }
            return manualAsyncResult.Result;
        }

        public IAsyncResult BeginCreateImportFileDialog(IRemoteUipWindow owner, string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState)
        {
            var asyncResult = new ManualAsyncResult<IFileDialog>(callback, asyncState);
            _dispatcher.BeginInvoke(new Action(() =>
            {
                // The owner must be a registered UIP window. The dialog is recorded on the owner's
                // entry so that closing the owner also closes the dialog.
                var remoteUipWindowEntry = _uipWindows.FirstOrDefault(x => x.UipWindow == owner);
                if (remoteUipWindowEntry == null)
                {
                    asyncResult.ReportFailure(new InvalidOperationException("BeginCreateImportFileDialog called from uipWindow instance that is not controlled by device window factory"));
                    return;
                }
                var fileDialog = new ImportFileDialog(suggestedFileName, filter, suggestedFilterIndex, owner, this, _dispatcher);
                remoteUipWindowEntry.FileDialogs.Add(fileDialog);

                asyncResult.ReportCompletion(fileDialog);
            }));

            return asyncResult;
        }

        public IFileDialog EndCreateImportFileDialog(IAsyncResult asyncResult)
        {
            var manualAsyncResult = (ManualAsyncResult<IFileDialog>)asyncResult;
            // Off the UI thread, this blocks on the wait handle until the dispatcher has created
            // the dialog. On the UI thread it continues only if creation has already finished.
            if (!manualAsyncResult.IsCompleted && _dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of a ImportFileDialog creation on UI thread.");
            }

            manualAsyncResult.AsyncWaitHandle.WaitOne();
            return manualAsyncResult.Result;
        }


        public IAsyncResult BeginCreateExportFileDialog(IRemoteUipWindow owner, string suggestedFileName, string filter, int suggestedFilterIndex, AsyncCallback callback, object asyncState)
        {
            var asyncResult = new ManualAsyncResult<IFileDialog>(callback, asyncState);
            // Mirrors BeginCreateImportFileDialog, but creates an ExportFileDialog.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                var remoteUipWindowEntry = _uipWindows.FirstOrDefault(x => x.UipWindow == owner);
                if (remoteUipWindowEntry == null)
                {
                    asyncResult.ReportFailure(new InvalidOperationException("BeginCreateExportFileDialog called from uipWindow instance that is not controlled by device window factory"));
                    return;
                }
                var fileDialog = new ExportFileDialog(suggestedFileName, filter, suggestedFilterIndex, owner, this, _dispatcher);
                remoteUipWindowEntry.FileDialogs.Add(fileDialog);
                asyncResult.ReportCompletion(fileDialog);
            }));

            return asyncResult;
        }

        public IFileDialog EndCreateExportFileDialog(IAsyncResult asyncResult)
        {
            var manualAsyncResult = (ManualAsyncResult<IFileDialog>)asyncResult;
            // Has the same waiting rules as EndCreateImportFileDialog.
            if (!manualAsyncResult.IsCompleted && _dispatcher.CheckAccess())
            {
                throw new InvalidOperationException("It is illegal to wait for the completion of a ImportFileDialog creation on UI thread.");
            }
            manualAsyncResult.AsyncWaitHandle.WaitOne();
            return manualAsyncResult.Result;
        }

        /// <summary>
        /// Makes the dialog the new top of the stack, then recomputes ownership and enabled states
        /// for all windows.
        /// </summary>
        internal void AdjustWindowsBeforeDialogIsOpened(IntPtr dialogHandle)
        {
            _modalityStack.Add(new Win32Window(dialogHandle, this));
            UpdateModalityStateOfAllWindows();
        }

        /// <summary>
        /// Pops the closed dialog if it is present, and also drops any stacked handle that
        /// Win32.IsWindow no longer accepts before recomputing the window states.
        /// </summary>
        internal void AdjustWindowsAfterDialogWasClosed(IntPtr dialogHandle)
        {
            var win32Window = _modalityStack.FirstOrDefault(a => (IntPtr)a.Handle == dialogHandle);
            if (win32Window != null)
            {
                _modalityStack.Remove(win32Window);
            }
            // Iterates over a copy because entries are removed from _modalityStack inside the
            // loop.
            var copyOfWin32WindowOpenedByUiThread = _modalityStack.ToList();
            foreach (var nonExisting in copyOfWin32WindowOpenedByUiThread)
            {
                if (!Win32.IsWindow(new HandleRef(null, nonExisting.Handle)))
                {
                    _modalityStack.Remove(nonExisting);
                }
            }
            UpdateModalityStateOfAllWindows();
        }

        /// <summary>
        /// Recomputes ownership and enable state for every tracked window from the current modality
        /// stack and the Z order of the non-modal windows.
        /// </summary>
        internal void UpdateModalityStateOfAllWindows()
        {
            List<Win32Window> nonModalWindows = GetNonModalWindows().ToList();

            // With no dialog open, every window has its ownership cleared and is enabled.
            if (_modalityStack.Count == 0)
            {
                foreach (var win32Window in nonModalWindows)
                {
                    win32Window.SetOwner(null);
                    win32Window.Enable(true);
                }
                return;
            }
            // Chains owners across the non-modal windows in Z order, followed by the stack. For
            // example, non-modal [A, B] and stack [D1, D2] give B owned by A, D1 by B and D2 by
            // D1.
            SetOwner(nonModalWindows.Union(_modalityStack));
            // Only the top dialog stays enabled. Every other window in the chain, including
            // earlier dialogs, is disabled.
            _modalityStack.Last().Enable(true);
            foreach (var win32Window in nonModalWindows.Union(_modalityStack.Take(_modalityStack.Count - 1)))
            {
                win32Window.Enable(false);
            }
        }

        /// <summary>
        /// Walks the sequence backwards so that each window gets the window before it as owner. The
        /// first window's owner is left unchanged, and the callers pass at least one window.
        /// </summary>
        private void SetOwner(IEnumerable<Win32Window> windows)
        {
            var enumerator = windows.Reverse().GetEnumerator();
            enumerator.MoveNext();
            var lastWin32Window = enumerator.Current;
            while (enumerator.MoveNext())
            {
                var nextWin32Window = enumerator.Current;
                lastWin32Window.SetOwner(nextWin32Window.Handle);
                lastWin32Window = nextWin32Window;
            }
        }

        private IEnumerable<Win32Window> GetNonModalWindows()
        {
            // Collects the visible windows of this thread and adds every registered remote UIP
            // window by its handle.
            var win32WindowsOpenedbyUiThread = GetWin32WindowsOpenedByUiThread();
            win32WindowsOpenedbyUiThread.AddRange(_uipWindows.Select(entry => new Win32Window(entry.UipWindow.WindowHandle, this)));
            // Contains uses the handle-based Equals, so handles already on the modality stack are
            // excluded.
            var nonModalWindows = win32WindowsOpenedbyUiThread.Where(win32Window => !this._modalityStack.Contains(win32Window)).ToList();
            return SortWindowsByZOrder(nonModalWindows);
        }
        private List<Win32Window> GetWin32WindowsOpenedByUiThread()
        {
            // Uses the calling thread's id, so this must run on the UI thread to find that
            // thread's windows.
            var threadId = Win32.GetCurrentThreadId();

            var win32WindowsOpenedbyUiThread = new List<Win32Window>();
            Win32.EnumThreadWindows(threadId, (hWnd, param) =>
            {
                // Windows with the no-activate extended style are skipped. Returning true keeps
                // the enumeration going.
                if ((Win32.GetWindowLong(hWnd, GwlExStyle) & WsExNoActivate) == WsExNoActivate)
                {
                    return true;
                }

                // Destroyed or hidden windows are skipped as well.
                if (!Win32.IsWindow(new HandleRef(null, hWnd)) || !Win32.IsWindowVisible(new HandleRef(null, hWnd)))
                {
                    return true;
                }
                var win32Window = new Win32Window(hWnd, this);
                win32WindowsOpenedbyUiThread.Add(win32Window);
                return true;
            }, IntPtr.Zero);
            return win32WindowsOpenedbyUiThread;
        }

        /// <summary>
        /// Walks the desktop Z order from the top down and pushes matches onto a stack, so the
        /// returned list runs from bottom-most to top-most. For example, Z order C, A, B yields [B,
        /// A, C].
        /// </summary>
        private IEnumerable<Win32Window> SortWindowsByZOrder(IEnumerable<Win32Window> windows)
        {
            Stack<Win32Window> sortedWindowsStack = new Stack<Win32Window>();
            var toBeOrderedWindows = windows.ToList();
            var currentWindowHandle = Win32.GetTopWindow(IntPtr.Zero);
            do
            {
                // Windows that are never met during the walk stay in toBeOrderedWindows and are
                // left out of the returned list.
                var win32Window = toBeOrderedWindows.FirstOrDefault(a => (IntPtr)a.Handle == currentWindowHandle);
                if (win32Window != null)
                {
                    toBeOrderedWindows.Remove(win32Window);
                    sortedWindowsStack.Push(win32Window);
                }

                // The walk ends at the end of the Z order, or as soon as every window has been
                // placed.
                currentWindowHandle = Win32.GetWindow(currentWindowHandle, GwHwndNext);
            } while (currentWindowHandle != IntPtr.Zero && toBeOrderedWindows.Any());

            return sortedWindowsStack.ToList();
        }

        /// <summary>
        /// Removes a file dialog from the entry of the given owner. The owner is matched by
        /// reference.
        /// </summary>
        internal void RemoveFileDialog(IRemoteUipWindow owner, FileDialog fileDialog)
        {
            var remoteUipWindowEntry = _uipWindows.FirstOrDefault(x => x.UipWindow == owner);
            remoteUipWindowEntry.FileDialogs.Remove(fileDialog);
        }

        /// <summary>
        /// Returns the unformatted resource text when formatting throws. For example, a text
        /// containing {0} with no arguments is shown as it is.
        /// </summary>
        internal string GetFormattedString(string formatStringResourceName, params object[] args)
        {
            var format = GetFormatString(formatStringResourceName);
            try
            {
                return string.Format(format, args);
            }
            catch (Exception)
            {
                return format;
            }
        }
        /// <summary>
        /// Tracing is skipped when no ITrace was supplied.
        /// </summary>
        internal void Trace(TraceEventTypes traceEventTypes, string message)
        {
            _trace?.TraceEvent(traceEventTypes, string.Empty, message);
        }

        /// <summary>
        /// Maps each kind to a resource key. Some kinds ignore args, and any other kind throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetMessageBoxText(MessageBoxKind kind, object[] args)
        {
            switch (kind)
            {
                case MessageBoxKind.FailedToAcquireLock:
                    return GetFormattedString(nameof(Resources.RES_FAILEDTOLOCKDEVICE));
                case MessageBoxKind.UipCouldNotCloseProperly:
                    return GetFormattedString(nameof(Resources.RES_FAILEDTOCLOSEUIP));
                case MessageBoxKind.FailedToModifyParameter:
                    return GetFormattedString(nameof(Resources.RES_FAILEDTOMODIFYPARAMETER), args);
                case MessageBoxKind.PreEditActionOfParameterFailed:
                    return GetFormattedString(nameof(Resources.RES_PARAMETERPREEDITACTIONFAILED), args);
                case MessageBoxKind.PostEditActionOfParameterFailed:
                    return GetFormattedString(nameof(Resources.RES_PARAMETERPOSTEDITACTIONFAILED), args);
                case MessageBoxKind.FailedToModifyWaveform:
                    return GetFormattedString(nameof(Resources.RES_FAILEDTOMODIFYWAVEFORM), args);
                case MessageBoxKind.FailedToWriteZoomingValues:
                    return GetFormattedString(nameof(Resources.RES_FAILEDTOMODIFYZOOMINGVALUES), args);
                case MessageBoxKind.FailedToInitializeMenu:
                    return GetFormattedString(nameof(Resources.RES_FAILEDTOINITIALIZEMENU), args);
                case MessageBoxKind.FailedToCreateEddWindow:
                    return GetFormattedString(nameof(Resources.RES_FAILEDTOCREATEEDDWINDOW));
                case MessageBoxKind.FileOverwirtePrompt:
                    return GetFormattedString(nameof(Resources.RES_FILEOVERRITEPROMPT), args);
                default:
                    throw new ArgumentOutOfRangeException(nameof(kind));
            }
        }

        /// <summary>
        /// A lookup error or a missing resource yields the key itself, so the message box shows the
        /// key name. Lookup errors are also traced as critical.
        /// </summary>
        private string GetFormatString(string resourceKey)
        {
            string value;
            try
            {
                value = _resourceManager.GetString(resourceKey, _currentCulture);
            }
            catch (Exception ex)
            {
                Trace(TraceEventTypes.Critical, string.Format("Failed to get resource string. Key={0}, Culture={1}, Exception={2}", resourceKey, _currentCulture, ex));
                return resourceKey;
            }

            return value ?? resourceKey;
        }
        /// <summary>
        /// Thin wrapper around a window handle. Equality and hash use only the handle, which lets
        /// Union, Contains and Remove match wrappers that were created separately.
        /// </summary>
        private class Win32Window
        {
            readonly DeviceWindowFactory _deviceWindowFactory;

            public Win32Window(IntPtr handle, DeviceWindowFactory deviceWindowFactory)
            {
                Handle = handle;
                _deviceWindowFactory = deviceWindowFactory;
            }

            public IntPtr Handle { get; }

            public void SetOwner(IntPtr? owner)
            {
                // A null owner clears ownership by passing a zero handle.
                var parentHandle = owner.HasValue ? (owner.Value) : IntPtr.Zero;

                // Handles of UIP windows and of their message boxes are handled through that UIP's
                // callback proxy. Every other handle is changed locally.
                var remoteUipWindowEntry = _deviceWindowFactory._uipWindows.FirstOrDefault(entry => entry.UipWindow.WindowHandle == Handle || entry.MessageBoxes.Contains(Handle));
                if (remoteUipWindowEntry != null)
                {
                    SetOwnerOfRemoteWindow(remoteUipWindowEntry, parentHandle);
                }
                else
                {
                    TrySetWindowLong(parentHandle);
                }
            }

            private void SetOwnerOfRemoteWindow(RemoteUipWindowEntry remoteUipWindowEntry, IntPtr parentHandle)
            {
                try
                {
                    // Failures are traced and swallowed, so one failing window does not stop the
                    // rest of the chain from being re-linked.
                    remoteUipWindowEntry.UipWindow.UipInfo.UipServiceCallbackProxy.SetWindowOwner(Handle, parentHandle);
                }
                catch (Exception ex)
                {
                    _deviceWindowFactory.Trace(TraceEventTypes.Critical, "Failed to adjust OWNER for remote window." + ex.Message);
                }
            }

            private void TrySetWindowLong(IntPtr ownerWindowHandle)
            {
                try
                {
                    // For a top-level window, the parent index of SetWindowLong sets its owner.
                    Win32.SetWindowLong(new HandleRef(null, Handle), GwlHwndParent, ownerWindowHandle);
                }
                catch (Exception ex)
                {
                    _deviceWindowFactory.Trace(TraceEventTypes.Critical, "Failed to adjust OWNER for window." + ex.Message);
                }
            }

            public void Enable(bool enable)
            {
                // A disabled window ignores input, which enforces modality along the whole chain.
                Win32.EnableWindow(Handle, enable);
            }

            public override int GetHashCode()
            {
                return ((IntPtr)Handle).ToInt32();
            }

            public override bool Equals(object obj)
            {
                var other = obj as Win32Window;
                return other != null && (IntPtr)other.Handle == Handle;
            }
        }
        /// <summary>
        /// Tracks one remote UIP window together with the message box handles and file dialogs
        /// opened on its behalf.
        /// </summary>
        private class RemoteUipWindowEntry : IDisposable
        {
            readonly DeviceWindowFactory _deviceWindowFactory;

            public RemoteUipWindowEntry(IRemoteUipWindow remoteUipWindow, DeviceWindowFactory deviceWindowFactory)
            {
                UipWindow = remoteUipWindow;
                MessageBoxes = new List<IntPtr>();
                FileDialogs = new List<FileDialog>();
                _deviceWindowFactory = deviceWindowFactory;
            }

            public IRemoteUipWindow UipWindow { get; }
            public List<IntPtr> MessageBoxes { get; }

            public List<FileDialog> FileDialogs { get; }

            /// <summary>
            /// Closes every file dialog and removes the tracked handles from the modality stack,
            /// but does not recompute window states. BeginUipWindowClosed does that afterwards.
            /// </summary>
            public void Dispose()
            {
                foreach (var fileDialog in FileDialogs)
                {
                    fileDialog.Close();
                }

                // Combines the file dialog handles with the message box handles so that each of
                // them is removed from the stack.
                var x = FileDialogs.Select(a => (IntPtr)a.Handle).Concat(MessageBoxes);
                foreach (var handle in x)
                {
                    var win32Window = _deviceWindowFactory._modalityStack.FirstOrDefault(a => (IntPtr)a.Handle == handle);
                    if (win32Window != null)
                    {
                        _deviceWindowFactory._modalityStack.Remove(win32Window);
                    }
                }

                // The lists are cleared so that the entry holds nothing once it is disposed.
                FileDialogs.Clear();
                MessageBoxes.Clear();
            }
        }
    }

}
