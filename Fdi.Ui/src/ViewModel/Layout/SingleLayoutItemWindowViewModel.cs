/*
 * Hosts one layout item (image, chart, grid, graph, parameter or plain string) in its own window
 * view model, identified by a node path taken from the item. It subscribes to layout updates for
 * the parent menu's node path and, on each good update, finds the item with the same node path in
 * the new menu and re-applies it to label, help and the child view model. When the item is missing
 * the instance is marked doomed and ignores later updates and forced reads. CreateLayoutItemView
 * builds the child view model and view, which Dispose releases together with the subscription and
 * a device context reference.
 */
using System;
using System.Windows;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Fdi.Ui.DataModel;
using Fdi.Ui.Presentation;
using Fdi.Ui.ViewModel.Chart;
using Fdi.Ui.ViewModel.Content;

namespace Fdi.Ui.ViewModel.Layout
{
    using StatusCode = Fdi.DeviceAccess.StatusCode;
    /// <summary>
    /// View model for a single layout item, hosted inside a separate window:
    /// wraps the layout content with chrome (label) and keeps the underlying layout item alive
    /// via a dedicated layout subscription.
    /// </summary>
    internal class SingleLayoutItemWindowViewModel : LayoutViewModelBase, ISingleLayoutItemWindowViewModel
    {
        public SingleLayoutItemWindowViewModel(object/*ImageT, TextT, GridT, ChartT, GraphT, ParameterT*/ layoutItem, DeviceContext deviceContext, MenuLayoutViewModelBase parentViewModel, 
            UidLayoutContext layoutContext, IUidRendererState rendererState)
            : base(deviceContext, parentViewModel, layoutContext, rendererState)
        {
            // The node path is fixed at construction and is the only key used to find the item in
            // later layout updates; an item of an unrecognised type gets an empty path.
            _nodepath = GetNodePath(layoutItem);
            _layoutItem = layoutItem;
            _deviceContext = deviceContext;
            _parentViewModel = parentViewModel;
            _rendererState = rendererState;
            // The child view model does not exist yet, so this first pass only sets label and help
            // and runs the base update and event.
            this.UpdateLayoutItem(_layoutItem);

            // The device context reference taken here is released in Dispose.
            deviceContext.AddReference();
            // The subscription is on the parent menu's node path, not the item's own, so each
            // update delivers the whole parent menu.
            _layoutSubscriptionHandle = _deviceContext.LayoutSubscriptionManager.Subscribe(_parentViewModel.NodePath, OnLayoutUpdate);

        }

        private void OnLayoutUpdate(StatusCode statusCode, MenuT updatedLayout)
        {
            if (_doomed) return;
            switch (statusCode)
            {
                // All good variants are treated alike; a no-communication last value is dropped
                // without tracing, and every other status is traced as an error.
                case StatusCode.Good:
                case StatusCode.Good_LocalOverride:
                case StatusCode.Good_Edited:
                case StatusCode.Good_PostActionFailed:
                case StatusCode.Good_DependentValueChanged:
                    UpdateMatchingLayoutItem(updatedLayout);
                    break;
                case StatusCode.Uncertain_NoCommunicationLastValue:
                    break;
                default:
                    Trace(TraceEventTypes.Error, "Layout update failed with status code " + statusCode.ToString());
                    break;
            }
        }

        private void UpdateMatchingLayoutItem(MenuT updatedLayout)
        {
            // find new updatedItem, match on the node path (monitor menu only has one int)
            // if not found mark state as doomed and do not update the iems 
            var updatedLayoutItems = updatedLayout.ItemList;
            // A missing or empty item list dooms the window, since the item can no longer be
            // found.
            if (updatedLayoutItems == null || updatedLayoutItems.Length == 0)
            {
                _doomed = true;
                return;
            }
            foreach (var item in updatedLayoutItems)
            {
                // The first item whose derived node path equals the stored one wins. Example: a
                // window built for an ImageT with NodePath P is updated only by an item whose path
                // is P; if none matches, the window is doomed.
                if (item != null && GetNodePath(item) == _nodepath)
                {
                    this.Update(item);
                    return;
                }
            }
            _doomed = true;
        }

        protected override void Dispose(bool disposing)
        {
            // Note: this layout item might be removed from the UI before its creator is disposed 
            // (for instance if the Parent menu is disposed).
            try
            {
                (_layoutItemView as IDisposable)?.Dispose();
            }
            catch (Exception e)
            {
                TraceError("Failed to dispose layout view: " + e);
            }
            // Each child is disposed in its own try block, so a failure disposing the view does
            // not stop the view model from being disposed or the subscription from being released.
            try
            {
                _layoutItemViewModel?.Dispose();
            }
            catch (Exception e)
            {
                TraceError("Failed to dispose layout view model: " + e);
            }
            {
                // A zero handle is skipped when unsubscribing, while the device reference is
                // released in every case.
                if (_layoutSubscriptionHandle != 0)
                    _deviceContext.LayoutSubscriptionManager.Unsubscribe(_layoutSubscriptionHandle);
                _deviceContext.ReleaseReference();
            }
            // Setting _disposed stops ForceLayoutUpdate from posting read requests afterwards.
            _disposed = true;
            _layoutItemView = null;
            _layoutItemViewModel = null;
            base.Dispose(disposing);
        }

        public override void ForceLayoutUpdate()
        {
            // A forced update only posts a read request; the answer arrives later through
            // OnLayoutUpdate.
            if (!_doomed && !_disposed)
            {
                _deviceContext.LayoutSubscriptionManager.PostReadRequest(_layoutSubscriptionHandle);
            }
        }

        internal override void Update(object updatedLayout)
        {
            this.UpdateLayoutItem(updatedLayout);
        }
        private void UpdateLayoutItem(object updatedLayout)
        {
            // The stored item is replaced before the type switch, so a later CreateLayoutItemView
            // builds from the newest item; a string supplies both label and help, a UiElementT its
            // own, other types leave them unchanged.
            _layoutItem = updatedLayout;
            switch (updatedLayout)
            {
                case string s:
                    Label = s;
                    Help = s;
                    break;
                case UiElementT layoutItem:
                    Label = layoutItem.Label;
                    Help = layoutItem.Help;
                    break;
            }

            if (_layoutItemViewModel != null)
            {
                // An existing child view model receives the new item and raises its own
                // layout-updated event.
                _layoutItemViewModel.UpdateLayoutAndRaiseLayoutUpdatedEvent(updatedLayout);
            }

            base.Update(updatedLayout);
            this.RaiseLayoutUpdatedEvent();
        }

        // There's only one child, and it is always enabled.
        public override bool IsEnabled => true;
        /// <summary>
        /// The window has no menu of its own, so CurrentLayout and MenuReference are null.
        /// </summary>
        public override MenuT CurrentLayout => null;
        public override MenuReferenceT MenuReference => null;

        public FrameworkElement CreateLayoutItemView()
        {
            
            // Each supported type gets its own view model and a view from the renderer's
            // ViewFactory; an unsupported type returns null and leaves the stored view and view
            // model as they were.
            switch (_layoutItem)
            {
                case ImageT image:
                    var imageViewModel = new ImageViewModel(_rendererState, _deviceContext, this, LayoutContext, image);
                    _layoutItemViewModel = imageViewModel;
                    _layoutItemView = _rendererState.ViewFactory.CreateUidImageView(imageViewModel);
                    break;

                case ChartT chart:
                    var chartViewModel1 = new ChartViewModel(_rendererState, _deviceContext, chart, this);
                    _layoutItemViewModel = chartViewModel1;
                    _layoutItemView = _rendererState.ViewFactory.CreateUidChartView(chartViewModel1);
                    break;

                case GridT grid:
                    var gridViewModel = new GridViewModel(grid, _deviceContext, this, _rendererState);
                    _layoutItemViewModel = gridViewModel;
                    _layoutItemView = _rendererState.ViewFactory.CreateUidGridView(gridViewModel);
                    break;

                case GraphT graph:
                    var graphViewModel = new GraphViewModel(_rendererState, _deviceContext, graph, this);
                    _layoutItemViewModel = graphViewModel;
                    _layoutItemView = _rendererState.ViewFactory.CreateUidGraphView(graphViewModel);
                    break;

                case ParameterT parameter:
                    // Parameters are created through
                    // ParameterViewModelBase.CreateParameterViewModel rather than a constructor.
                    var parameterViewModelBase = ParameterViewModelBase.CreateParameterViewModel(_rendererState, _deviceContext, parameter, this, false);
                    _layoutItemViewModel = parameterViewModelBase;
                    _layoutItemView = _rendererState.ViewFactory.CreateUidParameterView(parameterViewModelBase);
                    break;

                case string s:
                    var textViewModel = new TextViewModel(s, _rendererState, this);
                    _layoutItemViewModel = textViewModel;
                    _layoutItemView = _rendererState.ViewFactory.CreateUidTextView(textViewModel);
                    break;
                default:
                    return null;
            }
            return _layoutItemView;
        }

        public object LayoutItem => _layoutItem;
        /// <summary>
        /// Access and both action flags are delegated to the parent menu view model; the setters
        /// also raise change notification on this object.
        /// </summary>
        public override AccessT Access => _parentViewModel.Access;

        public override bool InvokePostEditActions
        {
            get => _parentViewModel.InvokePostEditActions;
            set { _parentViewModel.InvokePostEditActions = value; OnPropertyChanged("InvokePostEditActions"); }
        }

        public override bool InvokeExitActions
        {
            get => _parentViewModel.InvokeExitActions;
            set { _parentViewModel.InvokeExitActions = value; OnPropertyChanged("InvokeExitActions"); }
        }

        public override string NodePath => _nodepath;

        public static string GetNodePath(object layoutItem)
        {
            switch (layoutItem)
            {
                // Menus and menu references yield a node path only with an explicitly specified
                // Table style, otherwise they fall to the empty default; ImageT is tested before
                // UiElementSizeableT, and a string is its own node path.
                case MenuT menu when menu.StyleSpecified && menu.Style == MenuStyleT.Table:
                    return menu.NodePath;
                case MenuReferenceT menu when menu.StyleSpecified && menu.Style == MenuStyleT.Table:
                    return menu.NodePath;
                case ImageT image:
                    return image.NodePath;
                case UiElementSizeableT uiElementSizeable:
                    return uiElementSizeable.NodePath;
                case string s:
                    return s;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Uses the same dispatch as GetNodePath and also returns label and help; a string serves
        /// as path, label and help, and an unknown type yields empty strings for all three.
        /// </summary>
        public static string GetNodePathAndLabelAndHelp(object layoutItem, out string label, out string help)
        {
            switch (layoutItem) {
                case MenuT menu when menu.StyleSpecified && menu.Style == MenuStyleT.Table:
                    label = menu.Label;
                    help = menu.Help;
                    return menu.NodePath;
                case MenuReferenceT menu when menu.StyleSpecified && menu.Style == MenuStyleT.Table:
                    label = menu.Label;
                    help = menu.Help;
                    return menu.NodePath;
                case ImageT image:
                    label = image.Label;
                    help = image.Help;
                    return image.NodePath;
                case UiElementSizeableT uiElementSizeable:
                    label = uiElementSizeable.Label;
                    help = uiElementSizeable.Help;
                    return uiElementSizeable.NodePath;
                case string s:
                    label = s;
                    help = s;
                    return s;
                default:
                    label = string.Empty;
                    help = string.Empty;
                    return string.Empty;
            }
        }

        private void TraceError(string message)
        {
            Trace(TraceEventTypes.Error, string.Empty, message);
        }

        private readonly string _nodepath;
        private readonly MenuLayoutViewModelBase _parentViewModel;
        private readonly IUidRendererState _rendererState;
        private object/*ImageT, TextT, GridT, ChartT, GraphT, ParameterT*/ _layoutItem;
        private ViewModelBase _layoutItemViewModel;
        private FrameworkElement _layoutItemView;

        private readonly DeviceContext _deviceContext;
        /// <summary>
        /// A zero handle is treated in Dispose as having no subscription to cancel.
        /// </summary>
        private readonly uint _layoutSubscriptionHandle;
        /// <summary>
        /// Set when the item disappears from the parent's layout and never cleared in this class.
        /// </summary>
        private bool _doomed;
        private bool _disposed;
    }
}
