/*
 * Hosts an FDI UID renderer inside a DTM user-interface function and manages its lifetime. The
 * online and offline content hooks both route to InitializeUidRenderer when the function's online
 * flag matches. That method creates the renderer asynchronously on the UI executor, publishes the
 * renderer, its menu tree and the tree visibility through SetProperty, and selects the first
 * usable tree item. Closing is also asynchronous: the renderer is closed at most once, guarded by
 * the volatile _IsUidRendererClosed flag shared with the init and failure paths, then the
 * properties are cleared. Each shown path completes the ManualDtmOperation it was handed, and
 * failures are logged and lead to a close request.
 */
using ZenbeFen.FdiDtm.Core.Extensions;
using ZenbeFen.FdiDtm.Modularity.Api.Commands;
using ZenbeFen.FdiDtm.Modularity.Api.ViewModels;
using ZenbeFen.FdiDtm.UserInterface.FdiLayer;
using ZenbeFen.FdiDtm.UserInterface.ViewModel;
using Fdi.DeviceAccess;
using Fdi.Dtm.Ui;
using Fdi.Ui;
using Fdi.Ui.View;
using Fdi.Ui.View.LayoutViews;
using Fdi.Ui.View.MenuElements;
using Fdi.Ui.ViewModel;
using Fdt.Deployment;
using Fdt.Dtm.CommonComponent.Contract.Configuration;
using Fdt.Dtm.CommonComponent.Infrastructure.DtmOperations;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using UiContext = Fdi.Dtm.Ui.Context;

namespace ZenbeFen.FdiDtm.UserInterface
{
    /// <summary>
    /// The same view model is registered for five function ids, and the class attribute below marks
    /// it as a secondary control.
    /// </summary>
    [DtmUserInterfaceFunction(7002)]
    [DtmUserInterfaceFunction(7006)]
    [DtmUserInterfaceFunction(7004)]
    [DtmUserInterfaceFunction(7003)]
    [DtmUserInterfaceFunction(7005)]

    [DtmUserInterfaceFunctionControl(UiControlType.Secondary)]
    public sealed class DtmParametrizationFunctionViewModel : GuiFunctionEditContextViewModel
    {
        public DtmParametrizationFunctionViewModel()
            : base()
        {
            // init all content relevant things sync
            this._FdiFrame = null;
            this.UidRenderer = null;
            this.UidRendererTree = null;
            this.UidRendererTreeVisibility = System.Windows.Visibility.Collapsed;
            // The flag starts false and is set to true once closing or an abort begins, which
            // stops the renderer from being closed twice.
            this._IsUidRendererClosed = false;
        }

        /// <summary>
        /// Holds the renderer created in InitializeUidRenderer, and is null before creation and
        /// after closing or Release.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public IUidRenderer UidRenderer { get; set; }

        [Obfuscation(Exclude = true)]
        public UIElement UidRendererTree { get; set; }

        [Obfuscation(Exclude = true)]
        public Visibility UidRendererTreeVisibility { get; set; }

        #region GUI relevant implementations

        protected override IGuiFunctionView CreateControl()
        {
            // The view gets this instance as its DataContext, so its bindings read the renderer
            // properties declared above.
            return new DtmParametrizationFunctionView() { DataContext = this };
        }

        protected override void OnEditContextClosing(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            // The closing work runs as its own manual operation on the UI executor, and both that
            // operation and the closing context are completed only after the renderer close has
            // finished or failed.
            StartManual("CloseUidRenderer", ExG.Ui.ExecUi, operationContext =>
            {
                var uidRenderer = this.UidRenderer;
                // A null renderer means it was never created or has already been cleared, and a
                // true flag means a close or abort already happened; both cases complete
                // immediately in the else branch.
                if (uidRenderer != null && !this._IsUidRendererClosed)
                {
                    // The flag is set before BeginClose so that any later closing call or init
                    // callback sees the renderer as already closing.
                    this._IsUidRendererClosed = true;

                    try
                    {
                        uidRenderer.BeginClose(
                            false,
                            handle =>
                            {
                                try
                                {
                                    uidRenderer.EndClose(handle);
                                }
                                catch (Exception e)
                                {
                                    this.Logger.LogError(this, e, "Failed to close UidRenderer.");
                                }
                                finally
                                {
                                    // _FdiFrame is assigned in InitializeUidRenderer before any
                                    // renderer exists, so it has a value whenever a renderer
                                    // reached this point.
                                    this._FdiFrame.IsClosed = true;

                                    // Detaches the handler attached after creation, so late
                                    // renderer errors no longer trigger a close request.
                                    uidRenderer.UnhandledException -= this.OnUidRendererUnhandledException;

                                    operationContext.SetCompletedWithStateWorkaround();
                                    this.SetProperty(() => this.UidRendererTreeVisibility, Visibility.Collapsed);
                                    this.SetProperty(() => this.UidRendererTree, (UIElement)null);
                                    this.SetProperty(() => this.UidRenderer, (IUidRenderer)null);

                                    // The outer closing context is completed last, after the
                                    // renderer-related properties have been cleared.
                                    context.SetCompletedWithStateWorkaround();
                                }
                            },
                            null);
                    }
                    catch (Exception e)
                    {
                        // BeginClose threw synchronously, so this cleanup unsubscribes, logs and
                        // completes both operations, but leaves the properties and the frame flag
                        // unchanged.
                        uidRenderer.UnhandledException -= this.OnUidRendererUnhandledException;
                        this.Logger.LogError(this, e, "Failed to close UidRenderer.");
                        operationContext.SetCompletedWithStateWorkaround();
                        context.SetCompletedWithStateWorkaround();
                    }
                }
                else
                {
                    operationContext.SetCompletedWithStateWorkaround();
                    context.SetCompletedWithStateWorkaround();
                }
            });
        }

        protected override void OnEditContextClosed(ManualDtmOperation context, DtmOperationCancellationToken cancellationToken)
        {
            // Nothing is left to tear down once the edit context has closed.
            context.SetCompletedWithStateWorkaround();
        }

        protected override void InitializeOfflineContent(ManualDtmOperation context)
        {
            // The offline hook builds the renderer only for an offline function, and the online
            // hook below mirrors it, so the hook that matches the function's mode creates the
            // renderer and the other falls back to base.
            if (!Instance.Function.IsOnline)
            {
                this.InitializeUidRenderer(context);
            }
            else
            {
                base.InitializeOfflineContent(context);
            }
        }

        protected override void InitializeOnlineContent(ManualDtmOperation context)
        {
            if (Instance.Function.IsOnline)
            {
                this.InitializeUidRenderer(context);
            }
            else
            {
                base.InitializeOnlineContent(context);
            }
        }

        /// <summary>
        /// Here the methodology of how to initialize/start the UI is defined. Corresponding calls are done asynchronous
        /// to show the user more quickly that things are going to happen.
        /// </summary>
        /// <param name="context">Context for the running DTM operation </param>
        private void InitializeUidRenderer(ManualDtmOperation context)
        {
            this.Start("InitializeUidRenderer", ExG.Ui.ExecUi, c =>
            {
                try
                {
                    if (this.IsClosing)
                    {
                        // This case can occur when closing the DTM operation has been started but there is
                        // still an UI operation running. Due to the fact that shutdown has been triggered
                        // it is nescessary to abort here.
                        this._IsUidRendererClosed = true;
                        context.SetCompletedWithStateWorkaround();
                        return;
                    }

                    // The frame is kept so the close callback can mark it as closed.
                    this._FdiFrame = IoC.GetInstance<IFdiFrame>();

                    var uiContext = this.EditContext.IsOnline ? UiContext.Online : UiContext.Offline;
                    // The node path is the function's entity name plus "/UID"; for example, an
                    // entity "Pump" gives "Pump/UID".
                    var fullEntityPath = new NodeSpecifier(this.Instance.Function.EntityName + "/" + "UID", this.EditContext.IsOnline);
                    var uiManager = IoC.GetInstance<Fdi.Ui.IDeviceInstanceUiManager>();

                    // Creation is asynchronous: only errors thrown while starting it reach the
                    // outer catch, and results and errors from the callback are handled inside it.
                    uiManager.BeginCreateUidRenderer(
                        editContext: this.EditContext,
                        nodePath: fullEntityPath.NodePath,
                        traceLevel: Fdi.Frame.TraceEventTypes.Error,
                        context: uiContext,
                        customViewFactory: default(ViewsFactory),
                        asyncCallback: handle =>
                        {
                            try
                            {
                                // Creation errors raised by EndCreateUidRenderer fall into the
                                // catch below, which schedules the user notification.
                                var uidRenderer = uiManager.EndCreateUidRenderer(handle);

                                uidRenderer.UnhandledException += OnUidRendererUnhandledException;
                                // The flag is reset so that a later OnEditContextClosing will
                                // actually close this new renderer.
                                this._IsUidRendererClosed = false;

                                this.SetProperty(() => this.UidRenderer, uidRenderer);
                                this.SetProperty(() => this.UidRendererTree, uidRenderer.MenuTreeView);
                                // The tree area is shown only when the renderer supplies a menu
                                // tree.
                                this.SetProperty(() => this.UidRendererTreeVisibility, uidRenderer.MenuTreeView != null ? Visibility.Visible : Visibility.Collapsed);

                                // If the menu tree is not a TreeView, the cast yields null and no
                                // item is selected.
                                this.SelectFirstItemInTreeView(uidRenderer.MenuTreeView as TreeView);
                            }
                            catch (Exception e)
                            {
                                this.Logger.LogError(this, e, "Failed to create UidRenderer.");

                                // for the user an message box is displayed - but async to not block
                                // any ongoing (but yet to end) UI operation
                                this.Start(
                                    "InitializeFunctionContent-FailureNotification",
                                    ExG.Ui.Exec,
                                    __ =>
                                    {
                                        this.GuiComponent.FrameUi.ShowMessageBox(
                                             "Sorry but an unexpected error occurred. The work cannot be continued. The DTM function will be closed automatically.".Loc(this.Alize),
                                             this.DtmSystemGuiLabel + " " + this.Instance?.Function?.Label,
                                             MessageBoxButton.OK,
                                             MessageBoxImage.Hand);

                                        // Marking the renderer as closed makes the closing
                                        // sequence triggered next skip BeginClose and complete
                                        // straight away.
                                        this._IsUidRendererClosed = true;
                                        this.SetClosingAndSendCloseRequest();
                                    });
                            }
                            finally
                            {
                                // The init operation completes in both the success and failure
                                // cases, even while the failure notice is still queued.
                                context.SetCompletedWithStateWorkaround();
                            }
                        },
                        asyncState: null);
                }
                catch (Exception e)
                {
                    // This catch covers errors thrown synchronously before the callback, and here
                    // the message box is shown directly within the running UI operation.
                    this.Logger.LogError(this, e, "Failed to create UidRenderer.");

                    this.GuiComponent.FrameUi.ShowMessageBox(
                        "Sorry but an unexpected error occurred. The work cannot be continued. The DTM function will be closed automatically.".Loc(this.Alize),
                        this.DtmSystemGuiLabel + " " + this.Instance?.Function?.Label,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);

                    this.SetClosingAndSendCloseRequest();

                    context.SetCompletedWithStateWorkaround();
                }
            });
        }

        /// <summary>
        /// Selects the first visible and enabled root menu item, retrying through one-shot event
        /// handlers when the item containers or menu layouts are not ready yet.
        /// </summary>
        private void SelectFirstItemInTreeView(TreeView tree)
        {
            if (tree != null)
            {
                // Until the containers are generated, the else branch waits for one StatusChanged
                // event and then runs this method again.
                if (tree.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                {
                    // test to avoid "InvalidOperation {"Cannot change SelectedItem when TreeView.HasItems is false."}" exception
                    if (tree.HasItems && tree.SelectedItem == null)
                    {
                        // For example, with items [hidden, disabled, visible and enabled], the
                        // third item is picked.
                        var firstItem = tree.Items.Cast<RootMenuItemView>().FirstOrDefault(i => i.IsVisible && i.IsEnabled);
                        if (firstItem != null)
                        {
                            var treeViewModel = tree.DataContext as IRootMenuViewModel;
                            var itemViewModel = firstItem.DataContext as IRootMenuViewModel;

                            if (treeViewModel != null && itemViewModel != null)
                            {
                                // Non-menu items are selected right away, while a menu-kind item
                                // waits for a LayoutUpdated event from either the tree or the item
                                // view model before the whole check reruns.
                                if (itemViewModel.MenuItemKind != MenuItemKind.Menu)
                                {
                                    firstItem.IsSelected = true;
                                }
                                else
                                {
                                    // The handler variable is declared first so the lambda can
                                    // refer to itself and detach from both view models, which
                                    // makes it fire only once.
                                    EventHandler layoutUpdatedEventHandler = null;
                                    layoutUpdatedEventHandler = (sender, args) =>
                                    {
                                        treeViewModel.LayoutUpdated -= layoutUpdatedEventHandler;
                                        itemViewModel.LayoutUpdated -= layoutUpdatedEventHandler;

                                        SelectFirstItemInTreeView(tree);
                                    };

                                    treeViewModel.LayoutUpdated += layoutUpdatedEventHandler;
                                    itemViewModel.LayoutUpdated += layoutUpdatedEventHandler;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Declared before assignment for the same self-unsubscribing pattern, so the
                    // retry runs once per status change.
                    EventHandler statusChangedEventHandler = null;
                    statusChangedEventHandler = (sender, args) =>
                    {
                        tree.ItemContainerGenerator.StatusChanged -= statusChangedEventHandler;

                        SelectFirstItemInTreeView(tree);
                    };

                    tree.ItemContainerGenerator.StatusChanged += statusChangedEventHandler;
                }
            }
        }

        private void OnUidRendererUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is not always an Exception, so a non-exception value is wrapped
            // using its string form before logging.
            this.Logger.LogError(this, e.ExceptionObject as Exception ?? new Exception(e.ExceptionObject.ToString()), "The UidRenderer throws an unhandled exception.");

            // Non-terminating exceptions are only logged, while terminating ones cancel all events
            // and request the function to close.
            if (e.IsTerminating)
            {
                this.CancellAllEvents();
                this.SetClosingAndSendCloseRequest();
            }
        }

        /// <summary>
        /// Base cleanup runs first, then the renderer references are dropped directly; the renderer
        /// is not closed or unsubscribed here.
        /// </summary>
        public override void Release()
        {
            base.Release();

            UidRenderer = null;
            UidRendererTree = null;
        }

        #endregion GUI relevant implementations

        /// <summary>
        /// Resolved during renderer initialization and flagged as closed when the renderer close
        /// completes.
        /// </summary>
        private IFdiFrame _FdiFrame;
        /// <summary>
        /// Marked volatile because it is written and read across the asynchronous create and close
        /// callbacks and the queued failure operation.
        /// </summary>
        private volatile bool _IsUidRendererClosed;
    }
}
